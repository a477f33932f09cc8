/*
 * Result of a DELETE on one Medvrij enabled service; it declares only a parameterless constructor.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
	public class DeleteResponse : Melvimex.Communication.Api.Base.Response
	{
		public DeleteResponse():base() {
		}

		

	}
}
