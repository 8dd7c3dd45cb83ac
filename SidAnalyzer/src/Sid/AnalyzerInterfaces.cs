/*
 * Declares the shared vocabulary for reading and describing SID documents: enums for access,
 * non-volatile and security protocol kinds, the minimal parameter descriptor contract, and
 * interfaces for a reader, a document provider and the document itself. A reader reports through
 * events, a provider finds or opens documents by application identifier, specification strings or
 * file path, and a document exposes its descriptor tables and capability flags. Only declarations
 * appear here, so all behaviour lives in implementing types.
 */
using System;
using System.Collections.Generic;
using Obtanix.Sid;
using Obtanix.Sid.Descriptors;

namespace Obtanix.Sid
{
    /// <summary>
    /// Determines Access Type for the data on the device.
    /// </summary>
    public enum AccessType
    {
        /// <summary>
        /// Access Type for a value nonwriteable by user.
        /// </summary>
        ReadOnly,
        /// <summary>
        /// Access Type for a value read / writable by user.
        /// </summary>
        ReadWrite,
        /// <summary>
        /// Access Type for a value writable only by device.
        /// </summary>
        DeviceOnlyWrite,
        /// <summary>
        /// Access Type for a value writable only by program.
        /// </summary>
        ProgramOnlyWrite
    }

    /// <summary>
    /// Internal counterpart of AccessType with six members; the first three names match AccessType
    /// and so share its values 0 to 2, while the three remaining members take 3 to 5.
    /// </summary>
    internal enum LegacyAccessType
    {
        ReadOnly,
        ReadWrite,
        DeviceOnlyWrite,
        HiddenWrite,
        HiddenRead,
        DeviceOnlyHiddenWrite
    }

    /// <summary>
    /// Numbering starts at 1, so default(NonVolatileProtocolType), which is 0, matches no named
    /// member; None is an explicit member with value 3, not the default.
    /// </summary>
    public enum NonVolatileProtocolType
    {
        NonVolatileGroup = 1,
        ServlinkSaveValues = 2,
        None = 3,
        LegacyNonVolatileGroup1 = 4,
        LegacyNonVolatileGroup2 = 5,
        LegacyNonVolatileGroup3 = 6,
    }

    /// <summary>
    /// Also starts at 1, so a zero value is not a named member.
    /// </summary>
    public enum SecurityProtocolType
    {
        Servlink = 1,
        DeviceAsPasswordDatabase = 2
    }

    public interface IParameterDescriptor
    {
        ParameterName Name { get; }
        bool SupportsTextSearch { get; }
        bool IsHidden { get; }
    }

}
namespace Obtanix.Sid
{
	using System;
    using System.Collections;
    using System.Collections.Generic;
    using Obtanix.Sid.Descriptors;

    /// <summary>
    /// Read returns void, so its results arrive only through these events: progress through
    /// ProgressChanged, the loaded document through Finished and failures as text through Error.
    /// </summary>
    public interface ISidReader
    {
        event ProgressDelegate ProgressChanged;

        event Action<ISidDocument> Finished;

        event Action<string> Error;

        /// <summary>
        /// Answers through the supplied callback instead of a return value.
        /// </summary>
        void IsSidAvailable(Action<bool> isSidAvailableDelegate);

        void Read(string sidFilePath);
    }

    public interface ISidDocumentProvider : IDisposable
    {
        bool IsOneAndOnlySidProvider { get; }

        ISidDocument GetSidDocument(ApplicationIdentifier identifier);

        /// <summary>
        /// Returns every compatible document keyed by string, whereas
        /// GetFirstCompatibleSidDocuments returns a plain list.
        /// </summary>
        Dictionary<string, ISidDocument> GetAllCompatibleSidDocuments(string[] specifications);

        List<ISidDocument> GetFirstCompatibleSidDocuments(string[] specifications);

        SidFileProperties[] GetSidFileProperties();

        ISidDocument OpenSidDocument(string sidFilePath);

        void ReadSidFile (ISidReader _sidReader, ApplicationIdentifier ApplicationId);

    }

    /// <summary>
    /// Most descriptor tables are non-generic IDictionary, so callers must cast keys and values;
    /// only StructureParameterDescriptors is typed, keyed by ParameterName.
    /// </summary>
    public interface ISidDocument : IDisposable
    {
        string Specification { get; }

        ApplicationIdentifier Identifier { get; }
        /// <summary>
        /// Nullable, so a document may carry no identifier address.
        /// </summary>
        uint? IdentifierAddress { get; }

        string ApplicationDescription { get; }

        NonVolatileProtocolType NonVolatileProtocol { get; }

        IDictionary ParameterDescriptors { get; }

        IDictionary LookupTableDescriptors { get; }

        IDictionary ArrayDescriptors { get; }

        IEnumerable<IParameterDescriptor> Settings { get; }

        SecurityDescriptor SecurityDescriptor { get; }

        bool SupportsServlinkSecurity { get; }

        bool SupportsXcpSecurity { get; }

        IDictionary GroupDescriptors { get; }

        bool SupportsGroups { get; }

        IDictionary FunctionDescriptors { get; }

        IDictionary EventStatusDescriptors { get; }

        IDictionary BitVectorEventDescriptors { get; }

        IDictionary LogicManagerDescriptors { get; }

        Dictionary<ParameterName, StructureParameterDescriptor> StructureParameterDescriptors { get; }

        IFunctionDescriptor NonVolatileGroupSaveFunction { get; }

        FunctionDescriptor NonVolatileGroupPrepareFunction { get; }

        bool StrictSpecificationCompatibility { get; }

        bool AllowPartialSettingsCreation { get; }

        bool AllowSettingsGroupCombinations { get; }

        bool EnforceStrictSettingsConversion { get; }

        bool AllowSettingsCreationFromDefaultValues { get; }

        uint[] NonVolatileGroupIds { get; }

        bool IsMostSignificantByteFirst { get; }

        XcpApplicationProtocolConfiguration XcpApplicationProtocolConfiguration { get; }

        FunctionCommandDescriptor LockIOCommand { get; }

        bool SupportsShutdownDefinition { get; }
    }
}
