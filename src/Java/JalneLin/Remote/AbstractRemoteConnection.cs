/*
 * Holds the compression and 64-bit-size flags that callers set through the virtual setters, and
 * leaves close to subclasses.
 */
namespace JalneLin.Remote
{
	public abstract partial class AbstractRemoteConnection
	{
		protected internal bool _isCompr;
		protected internal bool _size64;

		public abstract void close();

		public virtual void setCompression(bool useCompression)
		{
			_isCompr = useCompression;
		}

		public virtual void setUnsigned64BitEnabled(bool size64)
		{
			_size64 = size64;
		}

	}
}
