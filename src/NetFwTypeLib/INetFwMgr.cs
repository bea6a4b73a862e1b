/*
 * Start of the COM chain LocalPolicy, CurrentProfile, AuthorizedApplications, Add; LocalPolicy is
 * read-only, dispatched as DispId 1 and marshaled as an interface.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace NetFwTypeLib
{
	[ComImport]
	[Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
	[TypeIdentifier]
	public interface INetFwMgr
	{
		[DispId(1)]
		INetFwPolicy LocalPolicy
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
