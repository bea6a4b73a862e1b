/*
 * COM interop view of the authorized-applications collection, which can be enumerated and grown
 * through Add, dispatched as DispId 2 with an application interface.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace NetFwTypeLib
{
	[ComImport]
	[Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
	[TypeIdentifier]
	public interface INetFwAuthorizedApplications : IEnumerable
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		void Add([In][MarshalAs(UnmanagedType.Interface)] INetFwAuthorizedApplication app);
	}
}
