// Stand-in for the OPC UA SDK (namespace Opc.Ua): the plain values that the driver, the generated
// model in TelnoLio/Ikd/Ua and the tests use. In-process only, with no network listener.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Opc.Ua
{
    public sealed class NamespaceTable
    {
        private readonly List<string> _uris = new List<string> { "http://opcfoundation.org/UA/" };

        public int GetIndex(string uri)
        {
            lock (_uris)
            {
                return _uris.IndexOf(uri);
            }
        }

        public ushort GetIndexOrAppend(string uri)
        {
            lock (_uris)
            {
                if (!_uris.Contains(uri))
                {
                    _uris.Add(uri);
                }
                return (ushort)_uris.IndexOf(uri);
            }
        }
    }

    public class NodeId : IEquatable<NodeId>
    {
        public NodeId(uint value, ushort namespaceIndex = 0)
        {
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public NodeId(string value, ushort namespaceIndex = 0)
        {
            Identifier = value;
            NamespaceIndex = namespaceIndex;
        }

        public object Identifier { get; }

        public ushort NamespaceIndex { get; }

        /// <summary>
        /// Null when the namespace is not in the table.
        /// </summary>
        public static NodeId Create(uint value, string namespaceUri, NamespaceTable namespaceTable)
        {
            var index = namespaceTable.GetIndex(namespaceUri);
            return index < 0 ? null : new NodeId(value, (ushort)index);
        }

        public bool Equals(NodeId other) =>
            !ReferenceEquals(other, null) && NamespaceIndex == other.NamespaceIndex && Equals(Identifier, other.Identifier);

        public override bool Equals(object obj) => Equals(obj as NodeId);

        public override int GetHashCode() => NamespaceIndex ^ Identifier.GetHashCode();

        public static bool operator ==(NodeId a, NodeId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(NodeId a, NodeId b) => !(a == b);

        /// <summary>
        /// Namespace 0 still prints its ns part here, so the Objects folder reads ns=0;i=85, where
        /// the SDK's text omits it and gives i=85.
        /// </summary>
        public override string ToString() => $"ns={NamespaceIndex};{(Identifier is uint ? "i" : "s")}={Identifier}";
    }

    public class ExpandedNodeId
    {
        public ExpandedNodeId(uint value, string namespaceUri)
        {
            Identifier = value;
            NamespaceUri = namespaceUri;
        }

        public uint Identifier { get; }

        public string NamespaceUri { get; }

        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable) =>
            NodeId.Create(nodeId.Identifier, nodeId.NamespaceUri, namespaceTable);
    }

    public class NodeIdCollection : List<NodeId>
    {
    }

    public class StringCollection : List<string>
    {
    }

    public class QualifiedName
    {
        public QualifiedName(string name, ushort namespaceIndex = 0)
        {
            Name = name;
            NamespaceIndex = namespaceIndex;
        }

        public string Name { get; }

        public ushort NamespaceIndex { get; }

        public static bool IsNull(QualifiedName name) => name == null || string.IsNullOrEmpty(name.Name);

        /// <summary>
        /// Gives the bare name whatever the namespace, while the SDK prefixes a non-zero index, as
        /// in 2:Name.
        /// </summary>
        public override string ToString() => Name;
    }

    public class LocalizedText
    {
        public LocalizedText(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public struct NumericRange
    {
        public static readonly NumericRange Empty = new NumericRange();
    }

    public struct Variant
    {
        public Variant(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class DataValue
    {
        public DataValue(Variant value)
        {
            WrappedValue = value;
        }

        public Variant WrappedValue { get; }

        public object Value => WrappedValue.Value;

        public DateTime ServerTimestamp { get; set; }

        public DateTime SourceTimestamp { get; set; }
    }

    public struct StatusCode
    {
        public StatusCode(uint code)
        {
            Code = code;
        }

        public uint Code { get; }

        public static implicit operator StatusCode(uint code) => new StatusCode(code);

        public override string ToString() => $"0x{Code:X8}";
    }

    public static class StatusCodes
    {
        public const uint Good = 0;
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadIdentityTokenInvalid = 0x80200000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadOutOfService = 0x808D0000;
    }

    public class ServiceResult
    {
        public static readonly ServiceResult Good = new ServiceResult(StatusCodes.Good);

        public ServiceResult(StatusCode code)
        {
            StatusCode = code;
        }

        public ServiceResult(Exception e)
        {
            StatusCode = StatusCodes.BadUnexpectedError;
            LocalizedText = new LocalizedText(e.Message);
        }

        public StatusCode StatusCode { get; }

        public LocalizedText LocalizedText { get; }

        public static bool IsGood(ServiceResult result) => result == null || (result.StatusCode.Code & 0xC0000000) == 0;

        public override string ToString() => LocalizedText?.Text ?? StatusCode.ToString();
    }

    public class ServiceResultException : Exception
    {
        public ServiceResultException(ServiceResult result)
            : base(result.ToString())
        {
            Result = result;
        }

        public ServiceResult Result { get; }
    }

    public static class Utils
    {
        public static uint IncrementIdentifier(ref long identifier) => (uint)Interlocked.Increment(ref identifier);
    }

    public static class ReferenceTypeIds
    {
        public static readonly NodeId Organizes = new NodeId(35u);
        public static readonly NodeId HasProperty = new NodeId(46u);
    }

    public interface IUserIdentity
    {
        NodeIdCollection GrantedRoleIds { get; }
    }

    public class UserIdentity : IUserIdentity
    {
        /// <summary>
        /// The anonymous user.
        /// </summary>
        public UserIdentity()
        {
        }

        /// <summary>
        /// Both arguments are ignored, so a named user can't be told from the anonymous one, while
        /// the SDK keeps the user name in the identity and its token.
        /// </summary>
        public UserIdentity(string userName, string password)
        {
        }

        public NodeIdCollection GrantedRoleIds { get; } = new NodeIdCollection();
    }

    public abstract class UserIdentityToken
    {
    }

    public class UserNameIdentityToken : UserIdentityToken
    {
        public string UserName { get; set; }

        public string DecryptedPassword { get; set; }
    }
}
