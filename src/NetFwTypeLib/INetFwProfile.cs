/*
 * COM interop profile whose read-only AuthorizedApplications getter, DispId 10, yields the
 * collection that applications are added to through its Add method.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace NetFwTypeLib
{
	[ComImport]
	[Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
	[TypeIdentifier]
	public interface INetFwProfile
	{
		[DispId(10)]
		INetFwAuthorizedApplications AuthorizedApplications
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
