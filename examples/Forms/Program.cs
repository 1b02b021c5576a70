// Start example of the Forms app, as its platform head's MainActivity does with LoadApplication(new App()): commands on stdin, screens on stdout.
using CustomerApp.Stubs;

FormsDevice.Start(() => new CustomerApp.App()).RunConsole();
