/*
 * COM interop policy between the manager and its profile; its read-only CurrentProfile, DispId 1,
 * returns the INetFwProfile used next in the chain.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace NetFwTypeLib
{
	[ComImport]
	[Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
	[TypeIdentifier]
	public interface INetFwPolicy
	{
		[DispId(1)]
		INetFwProfile CurrentProfile
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
