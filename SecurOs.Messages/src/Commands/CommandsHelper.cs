/*
 * Turns command names and parameter dictionaries into typed command objects, and supplies the
 * lenient casts that every command getter relies on. GetOutputCommand picks the concrete class
 * from the parsed CommandsType. The GetParamValue and TryGetParamValue helpers unbox a stored
 * object and swallow cast failures. GetDictionaryParam does the reverse, flattening an object's
 * public properties into a new dictionary.
 */
using System;
using System.Linq;
using SecurOs.Messages.Messages.MessageCore;
namespace SecurOs.Messages.Messages.Commands
{
	public static class CommandsHelper
	{
		/// <summary>
		/// The name is parsed against CommandsType. Parsing is case-sensitive,
		/// and an unknown or null name throws from Enum.Parse before the switch runs.
		/// </summary>
		public static object GetOutputCommand(string commandName, CommandParamsDictionary<string, object> commandParams)
		{
			// Enum.Parse also accepts numeric text. "4" gives RegistratorInfo, the fifth member.
			// "999" parses to an undefined value, matches no case and reaches the exception below.
			switch ((CommandsType)Enum.Parse(typeof(CommandsType), commandName))
			{
				case CommandsType.RegistratorInfo:
					return new RegistratorInfoCommand(commandParams);
				case CommandsType.MoutionDetect:
					return new MoutionDetectCommand(commandParams);
				case CommandsType.CameraConnectionInfo:
					return new CameraConnectionInfoCommand(commandParams);
				case CommandsType.ServerDateTime:
					return new ServerDateTimeCommand(commandParams);
				case CommandsType.ResponseCommand:
					return new ResponseCommand(commandParams);
				case CommandsType.LiveWindowCloseInfo:
					return new LiveWindowCloseInfoCommand(commandParams);
				case CommandsType.ArchiveWindowCloseInfo:
					return new ArchiveWindowCloseInfoCommand(commandParams);
				case CommandsType.AlarmWindowCloseInfo:
					return new AlarmWindowCloseInfoCommand(commandParams);
				case CommandsType.CoordinatesLiveWindow:
					return new CoordinatesLiveWindowCommand(commandParams);
				case CommandsType.SetPolyscreenSettings:
					return new SetPolyscreenSettingsCommand(commandParams);
				case CommandsType.QueryRestartVideo:
					return new QueryRestartVideoCommand(commandParams);
				case CommandsType.QueryRestartArchiveVideo:
					return new QueryRestartArchiveVideoCommand(commandParams);
				case CommandsType.RegistratorConnectionState:
					return new RegistratorStateCommand(commandParams);
				case CommandsType.AnalyticDetector:
					return new AnalyticDetectorCommand(commandParams);
				case CommandsType.GetArchiveIntervals:
					return new GetArchiveIntervalsCommand(commandParams);
				case CommandsType.PlayArchiveVideo:
					return new PlayArchiveCommand(commandParams);
			}
			// Reached for CommandsType members that parse but have no case above, such as Connect.
			throw new Exception("Неизвестный тип команды!");
		}
		/// <summary>
		/// Unboxing needs the exact stored type, so a boxed int requested as double, or null
		/// requested as a non-nullable value type, throws and yields default(T).
		/// </summary>
		public static T GetParamValue<T>(object value)
		{
			try
			{
				return (T)value;
			}
			catch (Exception)
			{
				return default(T);
			}
		}
		/// <summary>
		/// Returns true only when the key exists and the cast succeeds. A stored null read as a
		/// string or nullable type counts as success, and any failure leaves paramValue at
		/// default(T).
		/// </summary>
		public static bool TryGetParamValue<T>(CommandParamsDictionary<string, object> commandParams, string paramName, out T paramValue)
		{
			paramValue = default(T);
			try
			{
				object value;
				if (commandParams.TryGetValue(paramName, out value))
				{
					paramValue = (T)value;
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
		public static T GetParamValue<T>(object value, T defaultValue)
		{
			try
			{
				// Checked before the cast, so a stored null gives defaultValue even when T is
				// nullable, where the one-argument overload would return null.
				if (value == null) return defaultValue;
				return (T)value;
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}
		public static CommandParamsDictionary<string, object> GetDictionaryParam(object propObject)
		{
			var result = new CommandParamsDictionary<string, object>();
			// Skips CommandParams so that a command object yields only its typed getters. Each
			// getter runs during GetValue, and an exception inside one propagates instead of being
			// caught.
			foreach (var param in from p in propObject.GetType().GetProperties()
								  where p.Name != "CommandParams"
								  select new { key = p.Name, value = p.GetValue(propObject, null) })
			{
				result.Add(param.key, param.value);
			}
			return result;
		}
	}
}
