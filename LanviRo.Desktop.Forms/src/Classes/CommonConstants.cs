/*
 * Gathers shared constants: string error codes, limits on username, email and password lengths, a
 * node identifier and a time format. The private constructor keeps the sealed class from being
 * created.
 */
namespace LanviRo.Desktop.Classes
{
    public sealed class CommonConstants
    {
        private CommonConstants() 
        {
        }

        public const string IncorrectEmailOrPasswordErrorCode = "18";
        
        public const string UserAlreadyExistsErrorCode = "8";  

        public const string UserNotActivatedErrorCode = "19";
        
        public const string ExceptionErrorCode = "-1";
        
        public const string BannedUserErrorCode = "35"; 
        
        public const string UnableToConnectErrorCode = "10002";

        public const int MaxDTUsernameLength = 100;

        public const int MaxEmailAddressLength = 50;

        public const int MinDTPasswordLength = 6;

        public const string MusicNodeId = "A417E99A-E2B1-473d-989D-801ED8AC7E30";   

        /// <summary>
        /// A 12-hour time format: 14:05 gives 2:05 followed by the culture's PM designator.
        /// </summary>
        public const string HourMinutesConversionString = "h:mm tt";
    }
}
