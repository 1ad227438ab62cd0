/*
 * Declares an RPC callback that takes a command and argument bytes, returns an int and can replace
 * the response array through ref.
 */
using System.Windows.Forms;
using BelriTia;
using DravoRa;
using CustomControls;

namespace DPhyDecoderHSCtlRPC
{
	public delegate int RPCCallback(int cmd, byte[] args, ref byte[] resp);
}
