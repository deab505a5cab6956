// Stand-in for the Google.Apis.Gmail.v1 client package (not served here): only the members this project calls, built on the real Google.Apis core; requests go to the service's BaseUri.

using System.Collections.Generic;
using Google.Apis.Clients;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Gmail.v1
{
    /// <summary>The Gmail API v1 service.</summary>
    public class GmailService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v1";

        private const string DefaultRoot = "https://gmail.googleapis.com/";
        private const string ServicePath = "gmail/v1/";

        /// <summary>Constructs a new service with default settings.</summary>
        public GmailService() : this(new Initializer())
        {
        }

        /// <summary>Constructs a new service.</summary>
        public GmailService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
        }

        /// <inheritdoc/>
        public override IList<string> Features => new string[0];

        /// <inheritdoc/>
        public override string Name => "gmail";

        /// <inheritdoc/>
        public override string BaseUri => GetEffectiveUri(BaseUriOverride, GoogleApiEndpoint.Resolve(DefaultRoot, ServicePath));

        /// <inheritdoc/>
        public override string BasePath => ServicePath;

        /// <summary>OAuth 2.0 scopes used by this project.</summary>
        public class Scope
        {
            /// <summary>Read, compose, send, and permanently delete all your email from Gmail.</summary>
            public static string MailGoogleCom = "https://mail.google.com/";

            /// <summary>Manage drafts and send emails.</summary>
            public static string GmailCompose = "https://www.googleapis.com/auth/gmail.compose";
        }

        /// <summary>Gets the Users resource.</summary>
        public virtual UsersResource Users { get; }
    }

    /// <summary>The "users" collection of methods.</summary>
    public class UsersResource
    {
        private const string Resource = "users";

        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public UsersResource(IClientService service)
        {
            this.service = service;
            Labels = new LabelsResource(service);
            Messages = new MessagesResource(service);
        }

        /// <summary>Gets the Labels resource.</summary>
        public virtual LabelsResource Labels { get; }

        /// <summary>Gets the Messages resource.</summary>
        public virtual MessagesResource Messages { get; }

        /// <summary>The "labels" collection of methods.</summary>
        public class LabelsResource
        {
            private const string Resource = "labels";

            private readonly IClientService service;

            /// <summary>Constructs a new resource.</summary>
            public LabelsResource(IClientService service)
            {
                this.service = service;
            }

            /// <summary>Lists all labels in the user's mailbox.</summary>
            /// <param name="userId">The user's email address, or "me".</param>
            public virtual ListRequest List(string userId)
            {
                return new ListRequest(service, userId);
            }

            /// <summary>Lists all labels in the user's mailbox (GET users/{userId}/labels).</summary>
            public class ListRequest : ClientServiceRequest<Google.Apis.Gmail.v1.Data.ListLabelsResponse>
            {
                /// <summary>Constructs a new List request.</summary>
                public ListRequest(IClientService service, string userId) : base(service)
                {
                    UserId = userId;
                    InitParameters();
                }

                /// <summary>The user's email address, or "me".</summary>
                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                /// <inheritdoc/>
                public override string MethodName => "list";

                /// <inheritdoc/>
                public override string HttpMethod => "GET";

                /// <inheritdoc/>
                public override string RestPath => "users/{userId}/labels";

                /// <summary>Initializes List parameter list.</summary>
                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("userId", GoogleApiEndpoint.Param("userId", "path", true, "me"));
                }
            }
        }

        /// <summary>The "messages" collection of methods.</summary>
        public class MessagesResource
        {
            private const string Resource = "messages";

            private readonly IClientService service;

            /// <summary>Constructs a new resource.</summary>
            public MessagesResource(IClientService service)
            {
                this.service = service;
                Attachments = new AttachmentsResource(service);
            }

            /// <summary>Gets the Attachments resource.</summary>
            public virtual AttachmentsResource Attachments { get; }

            /// <summary>The "attachments" collection of methods.</summary>
            public class AttachmentsResource
            {
                private const string Resource = "attachments";

                private readonly IClientService service;

                /// <summary>Constructs a new resource.</summary>
                public AttachmentsResource(IClientService service)
                {
                    this.service = service;
                }

                /// <summary>Gets the specified message attachment.</summary>
                /// <param name="userId">The user's email address, or "me".</param>
                /// <param name="messageId">The ID of the message containing the attachment.</param>
                /// <param name="id">The ID of the attachment.</param>
                public virtual GetRequest Get(string userId, string messageId, string id)
                {
                    return new GetRequest(service, userId, messageId, id);
                }

                /// <summary>Gets the specified message attachment (GET users/{userId}/messages/{messageId}/attachments/{id}).</summary>
                public class GetRequest : ClientServiceRequest<Google.Apis.Gmail.v1.Data.MessagePartBody>
                {
                    /// <summary>Constructs a new Get request.</summary>
                    public GetRequest(IClientService service, string userId, string messageId, string id) : base(service)
                    {
                        UserId = userId;
                        MessageId = messageId;
                        Id = id;
                        InitParameters();
                    }

                    /// <summary>The user's email address, or "me".</summary>
                    [RequestParameter("userId", RequestParameterType.Path)]
                    public virtual string UserId { get; private set; }

                    /// <summary>The ID of the message containing the attachment.</summary>
                    [RequestParameter("messageId", RequestParameterType.Path)]
                    public virtual string MessageId { get; private set; }

                    /// <summary>The ID of the attachment.</summary>
                    [RequestParameter("id", RequestParameterType.Path)]
                    public virtual string Id { get; private set; }

                    /// <inheritdoc/>
                    public override string MethodName => "get";

                    /// <inheritdoc/>
                    public override string HttpMethod => "GET";

                    /// <inheritdoc/>
                    public override string RestPath => "users/{userId}/messages/{messageId}/attachments/{id}";

                    /// <summary>Initializes Get parameter list.</summary>
                    protected override void InitParameters()
                    {
                        base.InitParameters();
                        RequestParameters.Add("userId", GoogleApiEndpoint.Param("userId", "path", true, "me"));
                        RequestParameters.Add("messageId", GoogleApiEndpoint.Param("messageId", "path", true));
                        RequestParameters.Add("id", GoogleApiEndpoint.Param("id", "path", true));
                    }
                }
            }

            /// <summary>Gets the specified message.</summary>
            /// <param name="userId">The user's email address, or "me".</param>
            /// <param name="id">The ID of the message to retrieve.</param>
            public virtual GetRequest Get(string userId, string id)
            {
                return new GetRequest(service, userId, id);
            }

            /// <summary>Gets the specified message (GET users/{userId}/messages/{id}).</summary>
            public class GetRequest : ClientServiceRequest<Google.Apis.Gmail.v1.Data.Message>
            {
                /// <summary>Constructs a new Get request.</summary>
                public GetRequest(IClientService service, string userId, string id) : base(service)
                {
                    UserId = userId;
                    Id = id;
                    InitParameters();
                }

                /// <summary>The user's email address, or "me".</summary>
                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                /// <summary>The ID of the message to retrieve.</summary>
                [RequestParameter("id", RequestParameterType.Path)]
                public virtual string Id { get; private set; }

                /// <summary>The format to return the message in.</summary>
                [RequestParameter("format", RequestParameterType.Query)]
                public virtual FormatEnum? Format { get; set; }

                /// <summary>The format to return the message in (only the value this project uses).</summary>
                public enum FormatEnum
                {
                    /// <summary>Returns the full email message data in the "raw" field as a base64url encoded string.</summary>
                    [StringValue("raw")]
                    Raw = 2,
                }

                /// <inheritdoc/>
                public override string MethodName => "get";

                /// <inheritdoc/>
                public override string HttpMethod => "GET";

                /// <inheritdoc/>
                public override string RestPath => "users/{userId}/messages/{id}";

                /// <summary>Initializes Get parameter list.</summary>
                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("userId", GoogleApiEndpoint.Param("userId", "path", true, "me"));
                    RequestParameters.Add("id", GoogleApiEndpoint.Param("id", "path", true));
                    RequestParameters.Add("format", GoogleApiEndpoint.Param("format", "query", false, "full"));
                }
            }

            /// <summary>Lists the messages in the user's mailbox.</summary>
            /// <param name="userId">The user's email address, or "me".</param>
            public virtual ListRequest List(string userId)
            {
                return new ListRequest(service, userId);
            }

            /// <summary>Lists the messages in the user's mailbox (GET users/{userId}/messages).</summary>
            public class ListRequest : ClientServiceRequest<Google.Apis.Gmail.v1.Data.ListMessagesResponse>
            {
                /// <summary>Constructs a new List request.</summary>
                public ListRequest(IClientService service, string userId) : base(service)
                {
                    UserId = userId;
                    InitParameters();
                }

                /// <summary>The user's email address, or "me".</summary>
                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                /// <summary>Page token to retrieve a specific page of results in the list.</summary>
                [RequestParameter("pageToken", RequestParameterType.Query)]
                public virtual string PageToken { get; set; }

                /// <summary>Only return messages matching the specified query (Gmail search box syntax).</summary>
                [RequestParameter("q", RequestParameterType.Query)]
                public virtual string Q { get; set; }

                /// <inheritdoc/>
                public override string MethodName => "list";

                /// <inheritdoc/>
                public override string HttpMethod => "GET";

                /// <inheritdoc/>
                public override string RestPath => "users/{userId}/messages";

                /// <summary>Initializes List parameter list.</summary>
                protected override void InitParameters()
                {
                    base.InitParameters();
                    RequestParameters.Add("userId", GoogleApiEndpoint.Param("userId", "path", true, "me"));
                    RequestParameters.Add("pageToken", GoogleApiEndpoint.Param("pageToken", "query", false));
                    RequestParameters.Add("q", GoogleApiEndpoint.Param("q", "query", false));
                }
            }
        }
    }
}

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>Labels are used to categorize messages and threads within the user's mailbox.</summary>
    public class Label : IDirectResponseSchema
    {
        /// <summary>The immutable ID of the label.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Visibility of the label in the label list: "labelShow", "labelShowIfUnread" or "labelHide".</summary>
        [JsonProperty("labelListVisibility")]
        public virtual string LabelListVisibility { get; set; }

        /// <summary>Visibility of messages with this label in the message list: "show" or "hide".</summary>
        [JsonProperty("messageListVisibility")]
        public virtual string MessageListVisibility { get; set; }

        /// <summary>The display name of the label.</summary>
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        /// <summary>The owner type for the label: "system" or "user".</summary>
        [JsonProperty("type")]
        public virtual string Type { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Response of users.labels.list.</summary>
    public class ListLabelsResponse : IDirectResponseSchema
    {
        /// <summary>List of labels.</summary>
        [JsonProperty("labels")]
        public virtual IList<Label> Labels { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>Response of users.messages.list.</summary>
    public class ListMessagesResponse : IDirectResponseSchema
    {
        /// <summary>List of messages (each carries only an id and a threadId).</summary>
        [JsonProperty("messages")]
        public virtual IList<Message> Messages { get; set; }

        /// <summary>Token to retrieve the next page of results in the list.</summary>
        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>An email message.</summary>
    public class Message : IDirectResponseSchema
    {
        /// <summary>The immutable ID of the message.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>The parsed email structure in the message parts.</summary>
        [JsonProperty("payload")]
        public virtual MessagePart Payload { get; set; }

        /// <summary>The entire email message in an RFC 2822 formatted and base64url encoded string (format=raw).</summary>
        [JsonProperty("raw")]
        public virtual string Raw { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>A single MIME message part.</summary>
    public class MessagePart : IDirectResponseSchema
    {
        /// <summary>The message part body for this part.</summary>
        [JsonProperty("body")]
        public virtual MessagePartBody Body { get; set; }

        /// <summary>The filename of the attachment, present only if this part is an attachment.</summary>
        [JsonProperty("filename")]
        public virtual string Filename { get; set; }

        /// <summary>The child MIME message parts of this part (container MIME types only).</summary>
        [JsonProperty("parts")]
        public virtual IList<MessagePart> Parts { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }

    /// <summary>The body of a single MIME message part.</summary>
    public class MessagePartBody : IDirectResponseSchema
    {
        /// <summary>When present, the ID of an attachment that can be fetched separately.</summary>
        [JsonProperty("attachmentId")]
        public virtual string AttachmentId { get; set; }

        /// <summary>The body data of a MIME message part as a base64url encoded string.</summary>
        [JsonProperty("data")]
        public virtual string Data { get; set; }

        /// <summary>The ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }
}
