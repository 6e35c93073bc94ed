// Stand-in for the Exchange Web Services proxy (ExchangeServiceBinding and its *Type classes)
// that the engine service's remote approval (Exchange2007_2010) calls. No Exchange server can be
// had here, so this holds only the members the product calls: the request and response classes
// carry their values, and every service call fails with a message that says so.
using System;
using System.Web.Services.Protocols;

namespace Selnotec.Workflow.Win.Services.EngineService.RemoteApproval.EWS
{
	/// <summary>
	/// Binding to an Exchange server's web service (Url, Credentials). Its calls always throw.
	/// </summary>
	public class ExchangeServiceBinding : SoapHttpClientProtocol
	{
		/// <summary>
		/// Only stored here, since no request is ever made; the proxy sends it as a SOAP header
		/// with each call.
		/// </summary>
		public RequestServerVersion RequestServerVersionValue { get; set; }

		/// <summary>
		/// FindItem, GetItem, DeleteItem and CreateItem never send anything in this stub: each
		/// throws NotSupportedException, unlike the generated EWS proxy, which posts a SOAP request
		/// to Url and returns the server's parsed response.
		/// </summary>
		public FindItemResponseType FindItem(FindItemType request)
		{
			throw Unavailable();
		}

		public GetItemResponseType GetItem(GetItemType request)
		{
			throw Unavailable();
		}

		public DeleteItemResponseType DeleteItem(DeleteItemType request)
		{
			throw Unavailable();
		}

		public CreateItemResponseType CreateItem(CreateItemType request)
		{
			throw Unavailable();
		}

		private Exception Unavailable()
		{
			return new NotSupportedException("The Exchange server at " + this.Url + " cannot be reached: no Exchange Web Services client is available on this system. Use a POP3 or IMAP mailbox.");
		}
	}

	public class RequestServerVersion
	{
		public ExchangeVersionType Version { get; set; }
	}

	public enum ExchangeVersionType
	{
		Exchange2007_SP1,
		Exchange2010_SP1
	}

	#region Requests

	public class FindItemType
	{
		public ItemQueryTraversalType Traversal { get; set; }

		public ItemResponseShapeType ItemShape { get; set; }

		public BaseFolderIdType[] ParentFolderIds { get; set; }
	}

	public class GetItemType
	{
		public ItemResponseShapeType ItemShape { get; set; }

		public BaseItemIdType[] ItemIds { get; set; }
	}

	public class DeleteItemType
	{
		public BaseItemIdType[] ItemIds { get; set; }
	}

	public class CreateItemType
	{
		public NonEmptyArrayOfAllItemsType Items { get; set; }

		public MessageDispositionType MessageDisposition { get; set; }

		public bool MessageDispositionSpecified { get; set; }
	}

	public enum ItemQueryTraversalType
	{
		Shallow
	}

	public enum MessageDispositionType
	{
		SendAndSaveCopy
	}

	public class ItemResponseShapeType
	{
		public DefaultShapeNamesType BaseShape { get; set; }

		public BodyTypeResponseType BodyType { get; set; }

		public bool BodyTypeSpecified { get; set; }

		public bool IncludeMimeContent { get; set; }

		public bool IncludeMimeContentSpecified { get; set; }
	}

	public enum DefaultShapeNamesType
	{
		AllProperties
	}

	public enum BodyTypeResponseType
	{
		Best,
		Text
	}

	public abstract class BaseFolderIdType
	{
	}

	public class DistinguishedFolderIdType : BaseFolderIdType
	{
		public DistinguishedFolderIdNameType Id { get; set; }
	}

	public enum DistinguishedFolderIdNameType
	{
		inbox
	}

	public abstract class BaseItemIdType
	{
	}

	public class ItemIdType : BaseItemIdType
	{
		public string Id { get; set; }
	}

	public class PathToUnindexedFieldType
	{
		public UnindexedFieldURIType FieldURI { get; set; }
	}

	public enum UnindexedFieldURIType
	{
		messageIsRead
	}

	#endregion

	#region Items

	public class NonEmptyArrayOfAllItemsType
	{
		public ItemType[] Items { get; set; }
	}

	public class ItemType
	{
		public ItemIdType ItemId { get; set; }

		public string Subject { get; set; }

		public BodyType Body { get; set; }

		public InternetHeaderType[] InternetMessageHeaders { get; set; }

		public ExtendedPropertyType[] ExtendedProperty { get; set; }

		public DateTime DateTimeSent { get; set; }
	}

	public class MessageType : ItemType
	{
		public SingleRecipientType Sender { get; set; }

		public EmailAddressType[] ToRecipients { get; set; }
	}

	public class SingleRecipientType
	{
		public EmailAddressType Item { get; set; }
	}

	public class EmailAddressType
	{
		public string EmailAddress { get; set; }
	}

	public class InternetHeaderType
	{
		public string HeaderName { get; set; }

		public string Value { get; set; }
	}

	public class ExtendedPropertyType
	{
		public PathToExtendedFieldType ExtendedFieldURI { get; set; }

		public object Item { get; set; }
	}

	public class PathToExtendedFieldType
	{
		public DistinguishedPropertySetType DistinguishedPropertySetId { get; set; }

		public bool DistinguishedPropertySetIdSpecified { get; set; }

		public string PropertyName { get; set; }

		public MapiPropertyTypeType PropertyType { get; set; }
	}

	public enum DistinguishedPropertySetType
	{
		InternetHeaders
	}

	public enum MapiPropertyTypeType
	{
		String
	}

	public class BodyType
	{
		public BodyTypeType BodyType1 { get; set; }

		public string Value { get; set; }
	}

	public enum BodyTypeType
	{
		HTML
	}

	#endregion

	#region Responses

	public class FindItemResponseType
	{
		public ArrayOfResponseMessagesType ResponseMessages { get; set; }
	}

	public class GetItemResponseType
	{
		public ArrayOfResponseMessagesType ResponseMessages { get; set; }
	}

	public class DeleteItemResponseType
	{
		public ArrayOfResponseMessagesType ResponseMessages { get; set; }
	}

	public class CreateItemResponseType
	{
		public ArrayOfResponseMessagesType ResponseMessages { get; set; }
	}

	public class ArrayOfResponseMessagesType
	{
		public ResponseMessageType[] Items { get; set; }
	}

	public class ResponseMessageType
	{
		public ResponseClassType ResponseClass { get; set; }

		public string ResponseCode { get; set; }
	}

	/// <summary>
	/// Only Success is declared in this stub; the EWS schema also has Warning and Error.
	/// </summary>
	public enum ResponseClassType
	{
		Success
	}

	public class ItemInfoResponseMessageType : ResponseMessageType
	{
		public ArrayOfRealItemsType Items { get; set; }
	}

	public class FindItemResponseMessageType : ResponseMessageType
	{
		public FindItemParentType RootFolder { get; set; }
	}

	public class FindItemParentType
	{
		public object Item { get; set; }

		public int TotalItemsInView { get; set; }
	}

	public class ArrayOfRealItemsType
	{
		public ItemType[] Items { get; set; }
	}

	#endregion
}
