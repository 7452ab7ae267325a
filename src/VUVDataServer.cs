/*
 * Entry point that, given a port and a maximum buffer size, waits for one local connection, wraps
 * a VUVDataIO handler around it and starts a RemoteObjectServer. Only the two-argument form starts
 * anything.
 */
using System;
namespace RemoteConnection
{
  public class VUVDataServer
  {
     public static void Main(String[] args)
     {
        if(args.Length<1 || args.Length>2)
        {
            System.Console.WriteLine("Usage: <port number> <max buffer size> | <filePath>");
            return;

        }

         if(args.Length == 2)
         {
            try
            {
               int portNumber = int.Parse(args[0]);
               int maxSize = int.Parse(args[1]);

               JalneLin.Remote.SocketRemoteConnection conn = new JalneLin.Remote.SocketRemoteConnection();
               // Blocks until a client connects. Port 0 picks a free port and prints it.
               conn.connect(portNumber);

               JalneLin.Remote.AbstractMSObjectEventHandler eventHandler = new JalneLin.Remote.VUVDataIO();

               JalneLin.Remote.RemoteObjectServer server = new JalneLin.Remote.RemoteObjectServer(conn,
                   eventHandler, maxSize);
               server.start();
            }
            catch(Exception ex)
            {
                // Parse and connection errors are printed, and the program then ends.
                System.Console.WriteLine(ex);
            }
         }//if args length==2
     }//end main
  }//end class
}//end namespace
