/*
 * Adds 64-bit file format identifiers. All share the same upper bits and differ in the low byte;
 * Setting through SealedTool run 0x14 to 0x19, the next jumps to 0x20, skipping 0x1A to 0x1F, and
 * GZipXmlMap stands apart at 0x40.
 */
using Obtanix.Sid;

namespace Obtanix.SidParameterMapper
{
    /// <summary>
    /// Adds format types to those already implemented in the native
    /// SID xml hash assembly.
    /// </summary>
    public enum FormatTypesExtended : ulong
    {
         /// <summary>
         /// The ulong underlying type is required because these values exceed the range of long.
         /// </summary>
         Setting                        = 0xC2596DD41FB53A14,
		 ToolDocument                   = 0xC2596DD41FB53A15,
		 GZipXmlSid                     = 0xC2596DD41FB53A16,
		 Bindings                       = 0xC2596DD41FB53A17,
		 ApplicationProperties          = 0xC2596DD41FB53A18,
		 SealedTool                     = 0xC2596DD41FB53A19,
		 DataLog                        = 0xC2596DD41FB53A20,
		 DataLogRecovery                = 0xC2596DD41FB53A21,
		 Application                    = 0xC2596DD41FB53A22,
		 UpdatePackage                  = 0xC2596DD41FB53A23,
		 UpdateProject                  = 0xC2596DD41FB53A24,
	     GZipXmlMap                     = 0xC2596DD41FB53A40,
	}
}
