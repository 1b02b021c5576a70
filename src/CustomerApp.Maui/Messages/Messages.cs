// The messenger messages that the dealer app's view models send and receive.
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace CustomerApp.Messages;

public class UpdateDashboardMessage(bool value) : ValueChangedMessage<bool>(value);

public class RefreshChargeDataMessage(bool value) : ValueChangedMessage<bool>(value);

public class UpdateCurrentVehicleMessage(Guid value) : ValueChangedMessage<Guid>(value);

public class NotificationArrivedMessage(bool value) : ValueChangedMessage<bool>(value);
