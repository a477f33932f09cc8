/*
 * Holds the 200 body of the legal listing: a page of document sets under items and a pagination
 * block. Validate checks Items, then Pagination, returning false at the first rejection and true
 * only when both pass.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Legal
{
    /// <summary>
    /// Status: 200
    /// </summary>
    public class GetOKContent : ResponseContent
    {
		[JsonProperty("items")]
		public ICollection<LegalDocumentSet> Items { get; set; }
		[JsonProperty("pagination")]
		public CommonPagination Pagination { get; set; }

	    public bool Validate()
		{

		    if (Items_Validator.Validate(Items) == false) return false;
		    if (Pagination_Validator.Validate(Pagination) == false) return false;
		    return true;
		}

		#region static validators
		public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
		    public static ValidatorBase Pagination_Validator = new ValidatorBase(true);
		    #endregion
    }
} // end namespace
