// Contract of DateTimeProvider, read off its implementation's public members.

namespace CustomerApp.DateTimeProvider;

public interface IDateTimeProvider
{
    DateTime GetNow();
}
