// Stand-in for the Google.Apis.Admin.Directory.directory_v1 client package (not served here): only the members this project calls, built on the real Google.Apis core; requests go to the service's BaseUri.

using System.Collections.Generic;
using Google.Apis.Clients;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Newtonsoft.Json;

namespace Google.Apis.Admin.Directory.directory_v1
{
    /// <summary>The Admin SDK Directory API service.</summary>
    public class DirectoryService : BaseClientService
    {
        /// <summary>The API version.</summary>
        public const string Version = "directory_v1";

        private const string DefaultRoot = "https://admin.googleapis.com/";
        private const string ServicePath = "admin/directory/v1/";

        /// <summary>Constructs a new service with default settings.</summary>
        public DirectoryService() : this(new Initializer())
        {
        }

        /// <summary>Constructs a new service.</summary>
        public DirectoryService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
        }

        /// <inheritdoc/>
        public override IList<string> Features => new string[0];

        /// <inheritdoc/>
        public override string Name => "admin";

        /// <inheritdoc/>
        public override string BaseUri => GetEffectiveUri(BaseUriOverride, GoogleApiEndpoint.Resolve(DefaultRoot, ServicePath));

        /// <inheritdoc/>
        public override string BasePath => ServicePath;

        /// <summary>OAuth 2.0 scopes used by this project.</summary>
        public class Scope
        {
            /// <summary>See users on your domain.</summary>
            public static string AdminDirectoryUserReadonly = "https://www.googleapis.com/auth/admin.directory.user.readonly";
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
        }

        /// <summary>Retrieves a user.</summary>
        /// <param name="userKey">The user's primary email address, alias email address, or unique user ID.</param>
        public virtual GetRequest Get(string userKey)
        {
            return new GetRequest(service, userKey);
        }

        /// <summary>Retrieves a user (GET users/{userKey}).</summary>
        public class GetRequest : ClientServiceRequest<Google.Apis.Admin.Directory.directory_v1.Data.User>
        {
            /// <summary>Constructs a new Get request.</summary>
            public GetRequest(IClientService service, string userKey) : base(service)
            {
                UserKey = userKey;
                InitParameters();
            }

            /// <summary>The user's primary email address, alias email address, or unique user ID.</summary>
            [RequestParameter("userKey", RequestParameterType.Path)]
            public virtual string UserKey { get; private set; }

            /// <inheritdoc/>
            public override string MethodName => "get";

            /// <inheritdoc/>
            public override string HttpMethod => "GET";

            /// <inheritdoc/>
            public override string RestPath => "users/{userKey}";

            /// <summary>Initializes Get parameter list.</summary>
            protected override void InitParameters()
            {
                base.InitParameters();
                RequestParameters.Add("userKey", GoogleApiEndpoint.Param("userKey", "path", true));
            }
        }
    }
}

namespace Google.Apis.Admin.Directory.directory_v1.Data
{
    /// <summary>A Google Workspace user account.</summary>
    public class User : IDirectResponseSchema
    {
        /// <summary>The user's primary email address.</summary>
        [JsonProperty("primaryEmail")]
        public virtual string PrimaryEmail { get; set; }

        /// <summary>ETag of the resource.</summary>
        [JsonProperty("etag")]
        public virtual string ETag { get; set; }
    }
}
