// Calls the SDK as a desktop application would and prints each result.
// Usage: Example.exe <serverUrl> <devKey> <appId> <email> <password> <applicationFilePath>
using bridavex;
using System;

static class Program
{
    static void Main(string[] args)
    {
        // The six arguments are read by position, so they must come in the order the usage line
        // gives.
        string serverUrl = args[0], devKey = args[1], appId = args[2], email = args[3], password = args[4], appPath = args[5];
        Console.WriteLine("Ping: " + PribedexCommand.Ping(false, serverUrl));
        Console.WriteLine("PingServer: " + PribedexCommand.PingServer(serverUrl));
        // Signs in with a network license, leaving the auto logout flag and the seed flag off and
        // their two text arguments empty.
        CommandResult login = PribedexCommand.Login(devKey, appId, email, password, LoginType.Network, false, "", false, "", serverUrl);
        Console.WriteLine("Login: " + login.Status + " token=" + login.Token);
        // When the login is refused, login.Token keeps its empty default and is passed on as it
        // is.
        Console.WriteLine("IsLicenseValid: " + PribedexCommand.IsLicenseValid(login.Token));
        Console.WriteLine("GetLicense: " + PribedexCommand.GetLicense(devKey, appId).Status);
        // int.Parse throws FormatException for an appId that is not a whole number, which ends the
        // run before the WebApi calls.
        Console.WriteLine("CheckVersion: " + PribedexCommand.CheckVersion(int.Parse(appId), appPath, serverUrl));
        Console.WriteLine("WebApi.Ping: " + Pribedex.WebApi.Ping(serverUrl));
        var latest = Pribedex.WebApi.GetLatestVersion(appId, serverUrl);
        Console.WriteLine("WebApi.GetLatestVersion: " + latest.Status + " " + latest.Version);
    }
}
