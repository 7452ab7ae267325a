/*
 * Defines the callback contract that RemoteObjectServer drives: single and multiple get, set, and
 * an error code read after each call.
 */
using System;

namespace JalneLin.Remote
{
    public abstract class AbstractObjectEventHandler
    {
        //error code constants

        protected const byte SUCCESS = 0;
        protected const byte DISPOSE_CONNECTION_FAILED = 1;

        // abstract callbacks

        public abstract byte[] onGetEvent(byte command, String[] args);

        public abstract void onSetEvent(byte command, String[] args);

        public abstract byte[][] onMultipleGetEvent(byte command, String[] args);

        public abstract byte getErrorCode();

    }
}
