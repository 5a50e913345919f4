/*
 * Wraps a single byte error value for an engine start; it cannot be changed after construction.
 */
namespace MagnuM.Objects
{
	public sealed class StartEngineErrorCode
	{
		public byte Val { get; private set; }
		
		public StartEngineErrorCode(byte val)
		{
			Val = val;
		}
	}
}
