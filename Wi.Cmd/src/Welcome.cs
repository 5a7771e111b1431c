/*
 * Constructing this command prints a version banner, then, behind a spinner, sends the version and
 * an active interface's MAC address to an update check by PUT. A missing or unsuccessful reply
 * prints an update notice, and an "exit" error also ends the process.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using RalsaFen.Db.Client46;
using Wi.Utils;

namespace Wi.Cmd {
  public class Welcome : BaseCmd, ICmd {
    public Welcome() {
      var version = "v1.0.0.1";
      Console.WriteLine($"Welcome to Wi (RalsaFen command line interface) {version}");

      var spinner = new Spinner(200);
      spinner.Start("Warming up the engine...");
      var response = new BasicResponse();
      try {
        var mac = NetworkInterface.GetAllNetworkInterfaces()
          .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
          .Select(nic => nic.GetPhysicalAddress().ToString())
          .FirstOrDefault();
        // Any exception is swallowed, so the check below sees the default response created above.
        response = svc.BasicCall(RestSharp.Method.PUT, "Wi/CheckForCliUpdates", new { version, mac });
      } catch {
      }
      spinner.Stop();

      if (response == null || !response.Success) {
        Console.WriteLine("Please update your CLI version at www.ralsafen.example!");
        if (response != null && response.Error == "exit") {
          System.Environment.Exit(0);
        }
      }
    }
    
    internal override void _run(object request) {
    }
  }
}
