/*
 * Declares no members; it only marks a successful content download reply.
 */
namespace Melvimex.Communication.Api.Resources.Insights.Download.Content
{
	using Newtonsoft.Json;

	public class GetOKContent : Base.ResponseContent
	{
	}
}
