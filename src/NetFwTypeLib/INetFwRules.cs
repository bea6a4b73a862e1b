/*
 * COM interop rule collection that can be enumerated, with one Remove method, DispId 3, deleting
 * the rule whose name is passed as a BSTR.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace NetFwTypeLib
{
	[ComImport]
	[Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
	[TypeIdentifier]
	public interface INetFwRules : IEnumerable
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void Remove([In][MarshalAs(UnmanagedType.BStr)] string Name);
	}
}
