/*
 * Carries a registration token, a machine id and a user name for a desktop registration, and lists
 * in an enum the outcomes a registration can report.
 */
namespace MembershipModels
{
    public class DesktopAppRegistration
    {
        public enum RegistrationMessage { RegistrationSuccessfull, MachineAlreadyRegisteredToThisAccount, AccountAlreadyHasMaxNumberMachines, MemberAccountDoesntMatchDesktopAccount, ErrorDuringRegistration, NewUser, ExistingUser, MaxRegistrationsAlreadyOccurred, MemberNameDoesNotExist }
        
        public string RegistrationToken { get; set; }
        public string MachineId { get; set; }
        public string UserName { get; set; }
    }
}
