using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Insights.MelvimexMessages
{
	/// <summary>
	/// Body of a 200 reply, a collection of label and value pairs.
	/// </summary>
	public class GetOKContent : Base.ResponseContent
	{
		/// <summary>
		/// Gets or sets data.
		/// </summary>
		[Newtonsoft.Json.JsonPropertyAttribute("data")]
		public System.Collections.Generic.ICollection<Models.EntityLabelValuePair> Data { get; set; }
		/// <summary>
		/// Allows any length and a null list, so an absent data field still validates.
		/// </summary>
		public static Base.ValidatorArray Data_Validator = new Base.ValidatorArray(null, null, false, false);
		public bool Validate()
		{
			return Data_Validator.Validate(Data);
		}
	}

	public class GetResponse : Base.Response
	{
		private Base.ResponseContent _typedContent;
		/// <inheritdoc />
		/// <remarks>
		/// This property will return a typed content object based on the response status code,
		///
		/// you might want to check the  <see cref="Response.IsSuccess" /> result first, to
		/// make sure the content is of the type you expect.
		///
		/// For non-success codes, you could also access the raw content using  <see cref="Response.RawContent" />
		/// </remarks>
		public override Base.ResponseContent Content
		{
			get
			{
				if (this._typedContent != null)
				{
					return this._typedContent;
				}
				switch (this.StatusCode)
				{
					case System.Net.HttpStatusCode.OK:
						// Parsed once on first access and cached; a non-OK status leaves Content
						// null each time.
						this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
						break;
				}
				return this._typedContent;
			}
		}
		/// <summary>
		/// Gets a strongly typed content object, or null if the operation returned a different type or status code.
		/// </summary>
		public virtual GetOKContent ContentOK => this.Content as GetOKContent;
	}
}
