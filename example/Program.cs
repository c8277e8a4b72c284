// Uses the libraries as a caller would. The first argument picks the part:
//   gecko                              the USB Gecko cable (the stand-in driver loops bytes back)
//   websocket URL                      a game behind the websocket stand-in listening at URL
//   auth USERNAME EMAIL PASSWORD       sign up, then sign in (the Cognito stand-in keeps users in memory)
using System;
using System.Threading;
using ConnectorLib;
using EmoTracker.Cloud.Authentication;

switch (args.Length > 0 ? args[0] : "")
{
    case "gecko":
        Gecko();
        break;
    case "websocket" when args.Length == 2:
        Websocket(args[1]);
        break;
    case "auth" when args.Length == 4:
        Auth(args[1], args[2], args[3]);
        break;
    default:
        Console.WriteLine("usage: gecko | websocket URL | auth USERNAME EMAIL PASSWORD");
        return 1;
}
return 0;

static void Gecko()
{
    var gecko = new FTDIGeckoProvider();
    if (!SpinWait.SpinUntil(() => gecko.Connected, TimeSpan.FromSeconds(5)))
    {
        Console.WriteLine("no cable");
        return;
    }
    Console.WriteLine("connected");
    Thread.Sleep(100); // Connected turns true on open; the provider purges the cable's buffers just after

    byte[] sent = { 0x01, 0x02, 0xFE, 0xFF };
    Console.WriteLine($"write {sent.Length} bytes: {gecko.TryWrite(sent)}");
    var received = new byte[sent.Length];
    bool read = gecko.TryRead(received, out uint count);
    Console.WriteLine($"read {count} bytes: {read}, {BitConverter.ToString(received)}");
    gecko.Dispose();
    Console.WriteLine($"connected after dispose: {gecko.Connected}");
}

static void Websocket(string url)
{
    using var game = new WebsocketConnector(url);
    game.ConnectionStatusChanged += (_, e) => Console.WriteLine($"status: {e.Item1} {e.Item2}");
    game.KeepAlive();

    Console.WriteLine($"write lives = 3: {game.WriteValue("lives", (byte)3)}");
    Console.WriteLine($"write score = 123456789012: {game.WriteValue("score", 123456789012L)}");
    Console.WriteLine($"write name = \"Link\": {game.WriteValue("name", "Link")}");
    Console.WriteLine($"read lives: {game.ReadValue<byte>("lives")}");
    Console.WriteLine($"read score: {game.ReadValue<long>("score")}");
    Console.WriteLine($"read name: {game.ReadValue<string>("name")}");
    Console.WriteLine($"send message: {game.SendMessage("hello from the example")}");
}

static void Auth(string username, string email, string password)
{
    var registration = new RegistrationFlow { Username = username, Email = email, Password = password };
    Console.WriteLine($"register {username}: {registration.Register().Result}");

    var login = new AuthenticationFlow { Username = username, Password = password };
    Console.WriteLine($"sign in with the password: {login.Login().Result}");
    login.Password = password + "-wrong";
    Console.WriteLine($"sign in with a wrong password: {login.Login().Result}");
}
