/*
 * Builds a plain-text network report in a coroutine and passes it to the debug panel.
 * CallRunDiagnostics runs three probes in order against the backend host: an HTTP heartbeat
 * request, a raw TLS handshake on a worker thread, and a DNS-over-HTTPS lookup of the host's A
 * record. Each probe appends to one shared StringBuilder. When all three finish, the text goes
 * into diagnostics and the callback runs; RunDiagnostics uses CompleteResolveDNS as that callback.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class ResolveDNSController : UnityEngine.MonoBehaviour {



    public DebugController debugController;
    public LoginController loginController;

    /// <summary>
    /// Written only when a run finishes, so it keeps the previous report while a run is in
    /// progress.
    /// </summary>
    public string diagnostics = "";

    public void RunDiagnostics() {
      StartCoroutineRunDiagnostics(CompleteResolveDNS);
    }

    public void StartCoroutineRunDiagnostics(UnityEngine.Events.UnityAction callbackAction) {
      StartCoroutine(CallRunDiagnostics(callbackAction));
    }

    IEnumerator CallRunDiagnostics(UnityEngine.Events.UnityAction callbackAction) {
      var report = new System.Text.StringBuilder();
      report.AppendLine("=== Network Diagnostics ===");
      
      string heartbeatUrl = APIHelper.DEFAULT_BASE_BACKEND_GAME_SERVICES_URL + "check-heartbeat";
      // The outcome is recorded whether or not the request succeeds; a header that is absent
      // prints as an empty value.
      using (var req = UnityWebRequest.Get(heartbeatUrl)) {
        yield return req.SendWebRequest();
        report.AppendLine($"Result: {req.result}"); // Success/ConnectionError/ProtocolError
        report.AppendLine($"HTTP: {req.responseCode}");
        report.AppendLine($"Error: {req.error}");
        report.AppendLine($"Via: {req.GetResponseHeader("Via")}");
        report.AppendLine($"X-Cache: {req.GetResponseHeader("X-Cache")}");
        report.AppendLine($"X-Amz-Cf-Pop: {req.GetResponseHeader("X-Amz-Cf-Pop")}");
        report.AppendLine($"Date: {req.GetResponseHeader("Date")}");
        report.AppendLine();
      }

      report.AppendLine("--- TLS Probe (SslStream) ---");
      if (APIHelper.IsUsingHttpsEndpoint() && !APIHelper.IsUsingLocalhostEndpoint()) {
        // Set inside the worker lambda and read here only after the worker's task has completed.
        string tlsProbe = null;
        yield return RunOnWorker(() => {
          // Blocking socket calls run off the main thread; the 5000 ms limit applies only to the
          // TCP connect, not to the handshake.
          tlsProbe = DoTlsProbe(APIHelper.BASE_HOST_NAME, 443, "/game-services/check-heartbeat", 5000);
        });
        report.AppendLine(tlsProbe);
      } else {
        report.AppendLine("Skipped because the current endpoint is localhost/http.");
      }
      report.AppendLine();

      report.AppendLine("--- DNS over HTTPS (A records) ---");
      if (!APIHelper.IsUsingLocalhostEndpoint()) {
        // On failure, or with no A record, the callback gets ok=false and the reason is reported.
        yield return FetchDoH("https://cloudflare-dns.com/dns-query", APIHelper.BASE_HOST_NAME, (ok, message) => {
          report.AppendLine(ok ? message : "Failed: " + message);
        });
      } else {
        report.AppendLine("Skipped because the current endpoint is localhost.");
      }

      diagnostics = report.ToString();
      callbackAction?.Invoke();
    }

    /// <summary>
    /// Wraps a blocking action in a coroutine. The action runs on a thread-pool task while the
    /// coroutine yields once per frame. An exception is caught on the worker and only logged, so
    /// the caller always continues.
    /// </summary>
    static IEnumerator RunOnWorker(Action action) {
      Exception ex = null;
      var t = System.Threading.Tasks.Task.Run(() => {
        try {
          action();
        } catch (Exception e) {
          ex = e;
        }
      });
      while (!t.IsCompleted) {
        yield return null;
      }
      if (ex != null) {
        Debug.LogError("[Diag] Worker exception: " + ex);
      }
    }

    /// <summary>
    /// Returns a text log instead of throwing. The validation callback logs the certificate's
    /// subject, issuer, validity and SHA-256 of its raw bytes as uppercase hex with the dashes
    /// removed. It accepts only when there are no policy errors. A rejected certificate makes
    /// AuthenticateAsClient throw, so the catch adds the error after the certificate lines.
    /// </summary>
    static string DoTlsProbe(string host, int port, string httpPath, int timeoutMs) {
      var sb = new StringBuilder();
      try {
        using var tcp = new TcpClient();
        var connectTask = tcp.ConnectAsync(host, port);
        if (!connectTask.Wait(timeoutMs)) {
          throw new TimeoutException("TCP connect timeout");
        }

        using var ssl = new SslStream(
          tcp.GetStream(),
          false,
          (sender, cert, chain, errors) => {
            if (cert != null) {
              var certificate = new X509Certificate2(cert);
              sb.AppendLine("[CERT] Subject=" + certificate.Subject);
              sb.AppendLine("[CERT] Issuer=" + certificate.Issuer);
              sb.AppendLine($"[CERT] NotBefore={certificate.NotBefore}, NotAfter={certificate.NotAfter}");
              var sha = System.Security.Cryptography.SHA256.Create();
              var thumb = BitConverter.ToString(sha.ComputeHash(certificate.RawData)).Replace("-", "");
              sb.AppendLine("[CERT] SHA256=" + thumb);
            } else {
              sb.AppendLine("[CERT] No certificate object provided.");
            }
            return errors == SslPolicyErrors.None;
          }
        );

        ssl.AuthenticateAsClient(host);
        sb.AppendLine($"[TLS] Authenticated. Protocol={ssl.SslProtocol}");
      } catch (Exception e) {
        sb.AppendLine("[TLS] EX: " + e.GetType().Name + ": " + e.Message);
        if (e.InnerException != null) {
          sb.AppendLine("[TLS] Inner: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Reports through done because a coroutine cannot return a value. Only the first answer's data
    /// is reported, and a missing or empty Answer list reports false.
    /// </summary>
    static IEnumerator FetchDoH(string baseUrl, string name, Action<bool, string> done) {
      string url = baseUrl + "?name=" + name + "&type=A";
      using var req = UnityWebRequest.Get(url);
      req.SetRequestHeader("accept", "application/dns-json");
      // The timeout is in seconds for the whole request; a timeout ends as a non-success result,
      // and its error text goes to done.
      req.timeout = 10;
      yield return req.SendWebRequest();

      if (req.result == UnityWebRequest.Result.Success) {
        var resp = JsonUtility.FromJson<DNSResponse>(req.downloadHandler.text);
        if (resp != null && resp.Answer != null && resp.Answer.Count > 0)
          done?.Invoke(true, "Resolved: " + resp.Answer[0].data);
        else
          done?.Invoke(false, "no A record for " + name);
      } else {
        done?.Invoke(false, req.error);
      }
    }

    /// <summary>
    /// Replaces the debug log with the latest report instead of appending to it.
    /// </summary>
    public void CompleteResolveDNS() {
      debugController.logs = "";
      debugController.AddLog(diagnostics);
      debugController.DisplayDebugPanel();
    }


}
