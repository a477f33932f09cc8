/*
 * Result of a PATCH on one Medvrij enabled service; it declares only a parameterless constructor.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
	public class PatchResponse : Melvimex.Communication.Api.Base.Response
	{
		public PatchResponse():base() {
		}

		

	}
}
