/*
 * Keeps a linear back/forward navigation history of arbitrary values in a linked list, with a
 * pointer to the current node. Moving back or forward raises HistoryNavigated; adding a step drops
 * any forward entries, appends the new value as current and raises HistoryStepAdded instead.
 */
using System.Collections.Generic;
using LanviRo.Model.Interfaces;

namespace LanviRo.Model.Implementation
{
	public class HistoryController : IHistoryController
	{
		public event System.EventHandler HistoryNavigated = (sender, e) => { };
		public event System.EventHandler HistoryStepAdded = (sender, e) => { };
		
		private LinkedList<object> history;
		private LinkedListNode<object> currentHistoryStep;

		public HistoryController()
		{
			history = new LinkedList<object>();
		}
		
		private LinkedListNode<object> CurrentHistoryStep
		{
			get { return currentHistoryStep; }
			set
			{
				// Assigning the node that is already current raises nothing.
				if (currentHistoryStep != value)
				{
					currentHistoryStep = value;
					HistoryNavigated(this, System.EventArgs.Empty);
				}
			}
		}

		public object CurrentHistoryValue
		{
			get { return CurrentHistoryStep == null ? null : CurrentHistoryStep.Value;}
		}

		public bool CanGoForward
		{
			get{ return CurrentHistoryStep != null && CurrentHistoryStep.Next != null; }
		}

		public void GoForward()
		{
			if(CanGoForward)
				CurrentHistoryStep = CurrentHistoryStep.Next;
		}

		public bool CanGoBack
		{
			get{ return CurrentHistoryStep != null && CurrentHistoryStep.Previous != null; }
		}

		public void GoBack()
		{
			if (CanGoBack)
				CurrentHistoryStep = CurrentHistoryStep.Previous;
		}

		public void AddNewStep(object historyStep)
		{
			// Entries after the current one are removed before appending: with A, B, C and B
			// current, adding D leaves A, B, D with D current.
			if (CanGoForward)
			{
				while (history.Last != null && history.Last != CurrentHistoryStep)
					history.RemoveLast();
			}

			// The field is set directly, bypassing the setter, so HistoryNavigated is not raised
			// for a new step.
			currentHistoryStep = history.AddLast(historyStep);
			HistoryStepAdded(this, System.EventArgs.Empty);
		}
		
		public void Reset() {
			if (history != null) {
				history.Clear();
			} else {
				history = new LinkedList<object>();
			}
		}
	}
}
