// Contract of BranchService, read off its implementation's public members.
using CustomerApp.Models;

namespace CustomerApp.Services.BranchService;

public interface IBranchService
{
    Task RefreshBranchesData(CancellationToken? cancellationToken = default);
    Branch[]? GetCachedBranchesInfo();
}
