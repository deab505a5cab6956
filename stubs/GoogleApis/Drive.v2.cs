// Stand-in for the Google.Apis.Drive.v2 client package (not served here): only the members this project calls, built on the real Google.Apis core; requests go to the service's BaseUri.

using System.Collections.Generic;
using Google.Apis.Clients;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Drive.v2
{
    /// <summary>The Drive API v2 service.</summary>
    public class DriveService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "v2";

        private const string DefaultRoot = "https://www.googleapis.com/";
        private const string ServicePath = "drive/v2/";

        /// <summary>Constructs a new service with default settings.</summary>
        public DriveService() : this(new Initializer())
        {
        }

        /// <summary>Constructs a new service.</summary>
        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource(this);
        }

        /// <inheritdoc/>
        public override IList<string> Features => new string[0];

        /// <inheritdoc/>
        public override string Name => "drive";

        /// <inheritdoc/>
        public override string BaseUri => GetEffectiveUri(BaseUriOverride, GoogleApiEndpoint.Resolve(DefaultRoot, ServicePath));

        /// <inheritdoc/>
        public override string BasePath => ServicePath;

        /// <summary>OAuth 2.0 scopes used by this project.</summary>
        public class Scope
        {
            /// <summary>See, edit, create, and delete all of your Google Drive files.</summary>
            public static string Drive = "https://www.googleapis.com/auth/drive";
        }

        /// <summary>Gets the Files resource.</summary>
        public virtual FilesResource Files { get; }
    }

    /// <summary>The "files" collection of methods.</summary>
    public class FilesResource
    {
        private const string Resource = "files";

        private readonly IClientService service;

        /// <summary>Constructs a new resource.</summary>
        public FilesResource(IClientService service)
        {
            this.service = service;
        }

        /// <summary>Gets a file's metadata by ID.</summary>
        /// <param name="fileId">The ID for the file in question.</param>
        public virtual GetRequest Get(string fileId)
        {
            return new GetRequest(service, fileId);
        }

        /// <summary>Lists the user's files.</summary>
        public virtual ListRequest List()
        {
            return new ListRequest(service);
        }

        /// <summary>Lists the user's files, a page at a time (GET files).</summary>
        public class ListRequest : ClientServiceRequest<Google.Apis.Drive.v2.Data.FileList>
        {
            public ListRequest(IClientService service) : base(service)
            {
                InitParameters();
            }

            [RequestParameter("pageToken", RequestParameterType.Query)]
            public virtual string PageToken { get; set; }

            public override string MethodName => "list";
            public override string HttpMethod => "GET";
            public override string RestPath => "files";

            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("pageToken", GoogleApiEndpoint.Param("pageToken", "query", false));
            }
        }

        /// <summary>Gets a file's metadata by ID (GET files/{fileId}).</summary>
        public class GetRequest : ClientServiceRequest<Google.Apis.Drive.v2.Data.File>
        {
            /// <summary>Constructs a new Get request.</summary>
            public GetRequest(IClientService service, string fileId) : base(service)
            {
                FileId = fileId;
                InitParameters();
            }

            /// <summary>The ID for the file in question.</summary>
            [RequestParameter("fileId", RequestParameterType.Path)]
            public virtual string FileId { get; private set; }

            /// <inheritdoc/>
            public override string MethodName => "get";

            /// <inheritdoc/>
            public override string HttpMethod => "GET";

            /// <inheritdoc/>
            public override string RestPath => "files/{fileId}";

            /// <summary>Initializes Get parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("fileId", GoogleApiEndpoint.Param("fileId", "path", true));
            }
        }
    }
}

namespace Google.Apis.Drive.v2.Data
{
    /// <summary>The metadata for a file.</summary>
    public class File : IDirectResponseSchema
    {
        /// <summary>Short lived download URL for the file (only for files with content stored in Drive).</summary>
        [JsonProperty("downloadUrl")]
        public virtual string DownloadUrl { get; set; }

        /// <summary>Size in bytes of blobs and first party editor files (sent as an int64 string).</summary>
        [JsonProperty("fileSize")]
        public virtual long? FileSize { get; set; }

        /// <summary>The ID of the file.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>The file's parent folders.</summary>
        [JsonProperty("parents")]
        public virtual IList<ParentReference> Parents { get; set; }

        /// <summary>The title of this file.</summary>
        [JsonProperty("title")]
        public virtual string Title { get; set; }

        /// <summary>ETag of the file.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>A page of files.</summary>
    public class FileList : IDirectResponseSchema
    {
        [JsonProperty("items")]
        public virtual IList<File> Items { get; set; }

        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }

        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }

    /// <summary>A reference to a file's parent.</summary>
    public class ParentReference : IDirectResponseSchema
    {
        /// <summary>The ID of the parent.</summary>
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        /// <summary>Whether or not the parent is the root folder.</summary>
        [JsonProperty("isRoot")]
        public virtual bool? IsRoot { get; set; }

        /// <summary>ETag of the item.</summary>
        public virtual string ETag { get; set; }
    }
}
