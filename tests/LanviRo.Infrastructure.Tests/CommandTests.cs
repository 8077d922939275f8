/*
 * Tests cancelable commands and CommandSequencer through LoggingCommand. LoggingCommand records
 * its start and end in a shared list, and can be told to fail or to run until canceled. Each test
 * runs under a plain SynchronizationContext and waits on ManualResetEvents set from the commands'
 * events. It then checks the log order, the final ExecutionStatus and which events were raised.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace LanviRo.Infrastructure.Tests
{
	public class CommandTests
	{
		/// <summary>
		/// Sets Started once it has logged its name. With runUntilCanceled set, it then waits for
		/// Release (or five seconds) and spins until IsCanceled.
		/// </summary>
		private class LoggingCommand : CancelableCommandBase
		{
			private readonly string name;
			/// <summary>
			/// The log is shared with the test and may be written by commands on other threads,
			/// hence the lock around each Add.
			/// </summary>
			private readonly List<string> log;
			private readonly bool runUntilCanceled;

			public readonly ManualResetEvent Started = new ManualResetEvent(false);
			public readonly ManualResetEvent Release = new ManualResetEvent(false);

			public LoggingCommand(string name, List<string> log, bool runUntilCanceled = false)
			{
				this.name = name;
				this.log = log;
				this.runUntilCanceled = runUntilCanceled;
			}

			public Exception Failure { get; set; }

			protected override void ExecuteCommand()
			{
				lock (log)
					log.Add(name);
				Started.Set();
				// A set Failure is thrown after Started, so the start is logged but no end entry
				// is.
				if (Failure != null)
					throw Failure;
				// A command that runs until canceled waits for the test before it looks.
				if (runUntilCanceled)
					Release.WaitOne(5000);
				// Without runUntilCanceled the loop is skipped and the command ends at once.
				while (runUntilCanceled && !IsCanceled)
					Thread.Sleep(10);
				lock (log)
					log.Add(name + " ends");
			}
		}

		// Command events are posted to the context current at construction: the plain one runs
		// them on the thread pool, so a test that waits for them does not block their delivery.
		private static void WithPoolContext(Action test)
		{
			SynchronizationContext previous = SynchronizationContext.Current;
			// The previous context is restored in finally, so a failing test leaves the thread as
			// it found it.
			SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			try
			{
				test();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}

		[Fact]
		public void SequencerCancelsTheRunningCommandAndThenRunsTheNext()
		{
			WithPoolContext(() =>
			{
				var log = new List<string>();
				var first = new LoggingCommand("first", log, true);
				var second = new LoggingCommand("second", log);
				var sequencer = new CommandSequencer();
				var done = new ManualResetEvent(false);
				object completedBy = null;
				bool canceledRaised = false;
				sequencer.Completed += (s, e) => { completedBy = s; done.Set(); };
				sequencer.Canceled += (s, e) => canceledRaised = true;

				sequencer.Execute(first);
				Assert.True(first.Started.WaitOne(5000));
				// Executing second while first runs cancels first. Second starts only after first
				// has logged its end.
				sequencer.Execute(second);
				first.Release.Set();

				Assert.True(done.WaitOne(5000));
				// Expected log order: first, first ends, second, second ends.
				Assert.Equal(new[] { "first", "first ends", "second", "second ends" }, log);
				Assert.Equal(ExecutionStatus.Canceled, first.Status);
				Assert.Equal(ExecutionStatus.Completed, second.Status);
				Assert.Same(second, completedBy);
				// Cancelling the running command to make way for the next one does not raise the
				// sequencer's own Canceled event.
				Assert.False(canceledRaised);
			});
		}

		[Fact]
		public void ALaterCommandReplacesTheOneWaiting()
		{
			WithPoolContext(() =>
			{
				var log = new List<string>();
				var first = new LoggingCommand("first", log, true);
				var waiting = new LoggingCommand("waiting", log);
				var last = new LoggingCommand("last", log);
				var sequencer = new CommandSequencer();
				var done = new ManualResetEvent(false);
				sequencer.Completed += (s, e) => done.Set();

				sequencer.Execute(first);
				Assert.True(first.Started.WaitOne(5000));
				sequencer.Execute(waiting);
				// last replaces waiting, which never runs and stays Initialized.
				sequencer.Execute(last);
				first.Release.Set();

				Assert.True(done.WaitOne(5000));
				Assert.Equal(new[] { "first", "first ends", "last", "last ends" }, log);
				Assert.Equal(ExecutionStatus.Initialized, waiting.Status);
			});
		}

		[Fact]
		public void CommandCanceledBeforeItRunsNeverStarts()
		{
			WithPoolContext(() =>
			{
				var log = new List<string>();
				var command = new LoggingCommand("command", log);
				var canceled = new ManualResetEvent(false);
				command.Canceled += (s, e) => canceled.Set();

				// Cancel comes before Execute, so the command raises Canceled, ExecuteCommand
				// never runs and the log stays empty.
				command.Cancel();
				command.Execute();

				Assert.True(canceled.WaitOne(5000));
				Assert.Empty(log);
				Assert.Equal(ExecutionStatus.Canceled, command.Status);
			});
		}

		[Fact]
		public void FailingCommandReportsItsErrorAndDoesNotComplete()
		{
			WithPoolContext(() =>
			{
				var failure = new InvalidOperationException("disk gone");
				var command = new LoggingCommand("command", new List<string>()) { Failure = failure };
				var errored = new ManualResetEvent(false);
				Exception reported = null;
				bool completed = false;
				// The reported exception must be the very instance that was thrown, not a wrapper.
				command.CommandError += (s, e) => { reported = e.Exception; errored.Set(); };
				command.Completed += (s, e) => completed = true;

				command.Execute();

				Assert.True(errored.WaitOne(5000));
				Assert.Same(failure, reported);
				Assert.Equal(ExecutionStatus.Error, command.Status);
				Assert.False(completed);
			});
		}

		[Fact]
		public void CommandWhoseDeviceCallFailsReportsTheErrorAndDoesNotComplete()
		{
			WithPoolContext(() =>
			{
				// A device that is gone fails its COM calls, as the portable device API does.
				var failure = new COMException("The portable device is not open.", unchecked((int)0x80042002));
				var command = new LoggingCommand("command", new List<string>()) { Failure = failure };
				var errored = new ManualResetEvent(false);
				Exception reported = null;
				bool completed = false;
				command.CommandError += (s, e) => { reported = e.Exception; errored.Set(); };
				command.Completed += (s, e) => completed = true;

				command.Execute();

				Assert.True(errored.WaitOne(5000));
				Assert.Same(failure, reported);
				Assert.Equal(ExecutionStatus.Error, command.Status);
				Assert.False(completed);
			});
		}
	}
}
