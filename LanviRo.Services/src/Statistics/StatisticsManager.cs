/*
 * Sends statistics actions to the web service. PostAction hands an action to the thread pool, and
 * DoSendAction retries SendAction on transient web failures. SendAction turns the action into a
 * form POST to statistics/actions/new relative to EndPoint.
 */
using System;
using System.Net;
using System.Threading;
using Solbenex.Components.Common;

namespace LanviRo.Services.Statistics
{
  public class StatisticsManager
  {
    private const int TryCountLimit = 3;

    /// <summary>
    /// Returns at once; failures are logged on the pool thread rather than reported to the caller.
    /// </summary>
    public static void PostAction(StatisticsAction action)
    {
      // Don't wait to report the statistic.
      ThreadPool.QueueUserWorkItem(state =>
      {
        DoSendAction((StatisticsAction)state);
      }, action);
    }

    private static void DoSendAction(StatisticsAction action)
    {
      bool actionSent = false;
      int tryCount = 0;
      do
      {
        tryCount++;
        try
        {
          SendAction(action);
          actionSent = true;
        }
        catch (WebException webEx)
        {
          if (webEx.Response != null)
          {
            var response = (HttpWebResponse)webEx.Response;
            // A 4xx reply is logged and ends the retries; 5xx replies and failures without a
            // response are retried.
            if (response.StatusCode >= HttpStatusCode.BadRequest && response.StatusCode < HttpStatusCode.InternalServerError)
            {
              actionSent = true;
              // 4xx errors are Client errors: no point in retrying the request
              ErrorLog.Default.WriteError(webEx, action.Name);
            }
            response.Close();
          }
          // tryCount > TryCountLimit allows four attempts in total before the error is logged and
          // the loop stops.
          if (tryCount > TryCountLimit)
          {
            ErrorLog.Default.WriteError(webEx, action.Name);
            actionSent = true;
          }
          else
          {
            // ^ is bitwise XOR here, so the waits after attempts 1, 2 and 3 are 0, 3000 and 2000
            // ms.
            Thread.Sleep((1 ^ tryCount) * 1000);
          }
        }
        catch (Exception x)
        {
          // Any other exception is logged once and not retried.
          ErrorLog.Default.WriteError(x, action.Name);
          actionSent = true;
        }
      } while (!actionSent);
    }

    public static void SendAction(StatisticsAction action)
    {
      using (TimeLogger logger = new TimeLogger("Sending stats: " + action.Name))
      {
        QueryString qs = new QueryString();
        // The "s" format gives yyyy-MM-ddTHH:mm:ss. ToUniversalTime treats an Unspecified Occured
        // as local time and shifts it, while UTC values are unchanged.
        qs.Add("action_date", action.Occured.ToUniversalTime().ToString("s"));
        qs.Add("action", action.Name);
        if (action.ParamaterData != null && action.ParamaterData.Count > 0)
        {
          foreach (var item in action.ParamaterData)
          {
            if (item.Key != null && item.Value != null)
            {
              // Example: product-id becomes data_product_id. Null values are skipped.
              qs.Add("data_" + item.Key.Replace('-', '_'), item.Value);
            }
          }
        }

        HttpWebResponse response = LanviRoClient.GetPOSTResponse(new Uri("statistics/actions/new", UriKind.Relative), qs);
        if (response.StatusCode < HttpStatusCode.OK || (int)response.StatusCode >= 300)
        {
          // The response travels with the exception so DoSendAction can read its status and close
          // it.
          throw new WebException("action error", null, WebExceptionStatus.UnknownError, response);
        }
        response.Close();
      }
    }
  }
}
