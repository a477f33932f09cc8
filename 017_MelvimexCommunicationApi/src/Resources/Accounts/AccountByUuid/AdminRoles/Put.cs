/*
 * PutRequestParameter and PutOKContent each carry a single roleUuid checked by an identical
 * validator. PutResponse turns a 200 OK body into PutOKContent on the first read of Content and
 * caches it for later reads.
 */
namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    using System.Net.Http;
    using System.Threading.Tasks;

    public class PutOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        [Newtonsoft.Json.JsonProperty("roleUuid", Required = Newtonsoft.Json.Required.Default)]
        public string RoleUuid { get; set; }
        /// <summary>
        /// RoleUuid is the only field, so its validator alone decides the result.
        /// </summary>
        public bool Validate()
        {
            return RoleUuid_Validator.Validate(RoleUuid);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString RoleUuid_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
    }

    public class PutRequestParameter
    {
        [Newtonsoft.Json.JsonProperty("roleUuid", Required = Newtonsoft.Json.Required.Default)]
        public string RoleUuid { get; set; }
        public bool Validate()
        {
            return RoleUuid_Validator.Validate(RoleUuid);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString RoleUuid_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
    }

    public class PutResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Waits synchronously on the read, with ConfigureAwait(false) so the
                        // continuation needn't return to a captured context. The cached object
                        // lets later reads skip deserialization.
                        this._typedContent = this.RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual PutOKContent ContentOK
        {
            get
            {
                // The as cast gives null for non-OK statuses, since Content is then null.
                return this.Content as PutOKContent;
            }
        }
    }
}
