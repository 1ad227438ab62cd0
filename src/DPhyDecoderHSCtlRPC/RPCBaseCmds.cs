namespace DPhyDecoderHSCtlRPC
{
	/// <summary>
	/// Base of the command-code classes (DPhyDecoderHS.RPCCmds). It adds no codes of its own;
	/// it is instantiable so the codes can be looked up by name on an instance.
	/// </summary>
	public class RPCBaseCmds
	{
	}
}
