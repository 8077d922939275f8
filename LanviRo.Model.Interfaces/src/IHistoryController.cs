/*
 * Back-and-forward navigation over arbitrary step objects: AddNewStep records a step, and GoBack
 * and GoForward move through them, guarded by CanGoBack and CanGoForward.
 */
using System;

namespace LanviRo.Model.Interfaces
{
    public interface IHistoryController
    {
        event EventHandler HistoryNavigated;

        event EventHandler HistoryStepAdded;

        object CurrentHistoryValue { get; }

        bool CanGoForward { get; }

        void GoForward();

        bool CanGoBack { get; }

        void GoBack();

        void AddNewStep(object historyStep);

        void Reset();
    }
}
