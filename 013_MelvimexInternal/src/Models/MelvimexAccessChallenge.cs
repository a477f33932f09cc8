/*
 * Data holder for one access challenge: its id, its challenge information, whether it is completed
 * and the access right type it concerns.
 */
using Melvimex.Communication.Api.Models;

namespace Melvimex.Internal.Models
{
    public class MelvimexAccessChallenge
    {
        public string ChallengeInformation { get; set; }
        public bool Completed { get; set; }
        public string Id { get; set; }
        public EAccessRightType RightType { get; set; }
    }
}
