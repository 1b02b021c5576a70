// Missing own type: the info modal FundAllocationRTU keeps a field of (nothing opens it yet).
namespace CustomerApp.Views.CustomerProfile.UnitLink
{
    public class ModalIn { }
}
