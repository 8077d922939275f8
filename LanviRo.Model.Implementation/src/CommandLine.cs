/*
 * Parses the process arguments once, at construction, into a startup device ID, a subscription and
 * a flag; WasDeviceDisplayed is left for callers to set.
 */
using LanviRo.Model.Interfaces;
using System;
using System.Text.RegularExpressions;

namespace LanviRo.Model.Implementation {
	
	public class CommandLine : ICommandLine {

		public string StartupDeviceId { get; private set; }

		public string StartupSubscription { get; private set; }

		public bool Flag { get; private set; }

		public bool WasDeviceDisplayed { get; set; }

		void ParseCommandLine(string[] args) {
			const string deviceIdSwitch = "/deviceId:";
			const string subscribeSwitch = "/subscribe:";
			const string flagSwitch = "/qaflag";
			Match m;

			foreach (string s in args) {
				// Search for 'deviceId' value
				m = Regex.Match(s, deviceIdSwitch + @"(.*?)$");
				if (m.Success && m.Groups.Count >= 2) {
					this.StartupDeviceId = m.Groups[1].Value;
					// Returning here, unlike the flag's continue, ends the scan, so arguments
					// after a device or subscription switch are not read.
					return;
				}

				// Search for 'subscribe' value
				m = Regex.Match(s, subscribeSwitch + @"(.*?)$");
				if (m.Success && m.Groups.Count >= 2) {
					this.StartupSubscription = m.Groups[1].Value;
					return;
				}

				m = Regex.Match(s, flagSwitch + "$");
				if (m.Success) {
					this.Flag = true;
					continue;
				}
			}
		}

		public CommandLine() {
			this.ParseCommandLine(Environment.GetCommandLineArgs());
		}
	}
}
