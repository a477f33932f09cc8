/*
 * Input for the logo upload: the stream whose bytes become the request body, and an optional
 * length copied into Content-Length.
 */
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
namespace Melvimex.Communication.Api.Resources.Organization.Logo {
public class PostRequestParameter {

	public System.IO.Stream DataStream { get; set; }
	public long? ContentLength { get; set; }
}}
