/*
 * Caches whether an account may sync artwork, using a lock and a manual-reset event meant to
 * coordinate callers waiting on the check. IsAccountEntitled answers from the cached flags, Reset
 * clears them, and Dispose closes the event.
 */
using System;
using System.Threading;
using Solbenex.Components.Common;

namespace LanviRo.Services
{
  public class ClientEntitlement : DisposableBase
  {
    private volatile bool isArtworkSyncEnabled = false;
    private volatile bool entitlementSet = false;
    private object entitlementLock = new object();
    private ManualResetEvent waitHandle = new ManualResetEvent(false);
    private int TIMEOUT = 2000;

    public ClientEntitlement()
    {
    }

    /// <summary>
    /// Returns false for an empty account id. It also returns false when no entitlement result has
    /// been recorded, even after a blocking check.
    /// </summary>
    public bool IsAccountEntitled(string accountId, string email)
    {
      if(String.IsNullOrEmpty(accountId))
      {
        return false;
      }

      if (!this.entitlementSet)
      {
        CheckEntitlement(accountId, email, true);
      }

      if (!this.entitlementSet)
      {
        return false;
      }

      return this.isArtworkSyncEnabled;
    }

    public void CheckEntitlementAsync(string accountId, string email)
    {
      if (String.IsNullOrEmpty(accountId))
      {
        return;
      }

      CheckEntitlement(accountId, email, false);
    }

    public void Reset()
    {
      lock (this.entitlementLock)
      {
        entitlementSet = false;
        isArtworkSyncEnabled = false;
        // Set followed by Reset releases any thread waiting on the handle at this moment, then
        // re-arms it so later waiters block.
        waitHandle.Set();
        waitHandle.Reset();
      }
    }

    private void CheckEntitlement(string accountId, string email, bool wait)
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Closing under the same lock as Reset keeps Reset from signalling a handle that is being
        // closed.
        lock (this.entitlementLock)
        {
          this.waitHandle.Close();
        }
      }
    }
  }
}
