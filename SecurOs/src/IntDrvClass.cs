/*
 * Runs one driver instance on top of the core. The constructor checks whether the core is a driver
 * host, picks the pipe name from that, and builds the messenger, GUI, licence manager and window
 * list. In client mode it also starts a thread that keeps the client proxy connected. It keeps two
 * model trees, both produced by LoadModelList from a clone of the core's logic devices with local
 * settings applied. The working tree is wrapped into Device objects indexed by SDN. The
 * configuration tree is cached under a lock, handed out as info models and written back by
 * SaveConfig. Camera and registrator commands find their device by SDN, and Done tears everything
 * down in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SecurOs.Client;
using SecurOs.Common;
using SecurOs.Gui;
using SecurOs.LocalSettings;
using SecurOs.Messages;
using SecurOs.Models;
using SecurOs.Transport;
using SecurOsModels;
using SecurOsModels.ConfigModels;

namespace SecurOs
{
	public class IntDrvClass
	{
		// ******************************************************************
		// ***************** Main stuff *************************************
		// ******************************************************************
		/// <inheritdoc cref="ESProm.Bastion.IKDv2.IBCore2"/>
		private readonly ESProm.Bastion.IKDv2.IBCore2 _core;
		
		/// <summary>
		/// Dictionary device sdn => device
		/// </summary>
		private readonly Dictionary<int, SecurOs.Client.Device> _deviceMap;
		
		/// <summary>
		/// List of root configuration devices. Uses on config saving
		/// </summary>
		private ESProm.Bastion.IKDv2.IBUnknownList _configDeviceUnknownList;
		/// <summary>
		/// List of root working models
		/// </summary>
		private List<DeviceModel> _workModelList;
		/// <summary>
		/// List of root configuration models. Uses on config saving
		/// </summary>
		private List<DeviceModel> _configModelList;

		/// <summary>
		/// Loaded in the constructor and saved in ExitDevices, in both cases only when the driver
		/// is not the host.
		/// </summary>
		public WindowsList OpenWindows { get; }

		/// <summary>
		/// Return device manager
		/// </summary>
		private ESProm.Bastion.IKDv2.IBDeviceManager3 DeviceManager => (ESProm.Bastion.IKDv2.IBDeviceManager3) this._core.DeviceManager;

		/// <summary>
		/// Null when the core does not implement IBCore3, because the cast uses 'as'.
		/// </summary>
		public ESProm.Bastion.IKDv2.Sources.IBCore3 Core => this._core as ESProm.Bastion.IKDv2.Sources.IBCore3;

		/// <summary>
		/// Port of driver.
		/// </summary>
		public int Port { get; }

		/// <summary>
		/// Socket of driver.
		/// </summary>
		public int Socket { get; }

		/// <summary>
		/// Return start time of driver
		/// </summary>
		public DateTime UtcStartTime { get; }

		/// <summary>
		/// Null until LoadDevices runs; ShowAll, CloseAll and the client check thread treat each
		/// root as a DriverDevice.
		/// </summary>
		public List<Device> RootDeviceList { get; private set; }

		internal LicenseManager License { get; private set; }

		public BastionMessenger Messenger { get; private set; }

		/// <summary>
		/// Guards _configModelList and _configDeviceUnknownList in GetDriverInfoModels and
		/// SaveConfig; the local settings save also runs while this lock is held.
		/// </summary>
		private readonly object _configLockObj = new object();

		public IntDrvClass(int port, int socket, ESProm.Bastion.IKDv2.IBCore2 core)
		{
			UtcStartTime = DateTime.UtcNow;
			_core = core;
			Port = port;
			Socket = socket;
			_deviceMap = new Dictionary<int, Device>();

			// The host flag chooses the pipe name and is also passed to the proxy.
			var coreHost = (_core as ESProm.Bastion.IKDv2.Sources.IBCore4).IsDriverHost();
			_clientHostProxy = new ClientHostProxy(coreHost
				? DriverConst.UniversalHostPipeName
				: DriverConst.UniversalClientPipeName, coreHost);

			// The messenger gets the client proxy as its message sender.
			Messenger = new BastionMessenger(core, this, this._clientHostProxy);
			_gui = new DrvGui(this);
			License = new LicenseManager(_core, (uint)Port);
			OpenWindows = new WindowsList();

			// In host mode the GUI, window list and check thread are not started, so
			// StopCheckClient later returns early because _clientCheckCts is still null.
			if (!Messenger.IsDriverHost)
			{
				_gui.Init();
				OpenWindows.Load();
				StartCheckClient();
			}
		}

		/// <summary>
		/// Apply settings from dictionary to models
		/// </summary>
		/// <param name="settings"></param>
		/// <param name="modelList"></param>
		private void ApplyLocalSettingToModels(SecurOsSettings settings,
			IEnumerable<DeviceModel> modelList)
		{
			// Cast throws InvalidCastException if any root model is not a DriverModel; every root
			// model receives the same driver and screen settings.
			foreach (DriverModel driverModel in modelList.Cast<DriverModel>())
			{
				driverModel.DrvSettings = settings.DriverSettings;
				driverModel.ScreenSettings = settings.ScreenSettings;
			}
		}

		/// <summary>
		/// Get settings from models
		/// </summary>
		/// <param name="models"></param>
		/// <returns></returns>
		private SecurOsSettings GetLocalSettingsFromModels(IEnumerable<DeviceModel> models)
		{
			var result = new SecurOsSettings();
			// Each pass overwrites the previous one, so with two root models the result holds the
			// second model's settings; an empty list returns a default SecurOsSettings.
			foreach (DriverModel driverModel in models.Cast<DriverModel>())
			{
				result.DriverSettings = driverModel.DrvSettings;
				result.ScreenSettings = driverModel.ScreenSettings;
			}

			return result;
		}

		/// <summary>
		/// Метод загрузки дерева устройств и настроек из локального файла в модели
		/// </summary>
		/// <param name="unknownList">Интерфейс на список устройст по коре</param>
		/// <returns>Список моделей</returns>
		private List<DeviceModel> LoadModelList(out ESProm.Bastion.IKDv2.IBUnknownList unknownList)
		{
			// The models work on a clone of the logic devices registered under DriverId. The clone
			// is handed out so that SaveConfig can pass the same list to SaveLogicDeviceList.
			ESProm.Bastion.IKDv2.IBUnknownList clonedSubDeviceList =
				((ESProm.Bastion.IKDv2.IBDeviceManager2)this.DeviceManager).CloneLogicDevices(
					(ESProm.Bastion.IKDv2.IBUnknownList)this.DeviceManager.LogicDeviceListByDriverID(DriverConst.DriverId), ESProm.Bastion.IKDv2.Devices.CloneFlags.WithIgnorances | ESProm.Bastion.IKDv2.Devices.CloneFlags.IncrementCounter);

			var modelList = new List<DeviceModel>(clonedSubDeviceList.Count);
			for (int devIndex = 0; devIndex < clonedSubDeviceList.Count; devIndex++)
			{
				// Root models are created with a null parent.
				modelList.Add(DeviceModel.Create((Fors.Bastion.Com.IBSubDevice)clonedSubDeviceList[devIndex], null, Core as ESProm.Bastion.IKDv2.IBCore2));
			}

			unknownList = clonedSubDeviceList;

			// The named global mutex serialises access to the local settings with anyone holding
			// the same name; SaveLocalSettingSync uses the same name, and the release sits in
			// finally so a failed load still frees it.
			using (var mutex = new GlobalMutex(GlobalMutex.SettingsMutexName))
			{
				SecurOsSettings sets = null;
				try
				{
					mutex.WaitOne();
					sets = LocalSettingsFactory.LoadSettings();
				}
				finally
				{
					mutex.ReleaseMutex();
				}

				ApplyLocalSettingToModels(sets, modelList);
			}

			return modelList;
		}

		/// <summary>
		/// Метод загрузки и получения конфигурации драйвера древовидной структурой
		/// </summary>
		/// <param name="reload">Перечитать ли структуру из свойств коры?</param>
		/// <returns>Модели структуры конфигурации</returns>
		public List<DriverInfoModel> GetDriverInfoModels(bool reload)
		{
			lock (_configLockObj)
			{
				// A reload disposes the old cached models before replacing them.
				if (_configModelList == null | reload)
				{
					_configModelList?.ForEach(x => x?.Dispose());
					_configModelList = this.LoadModelList(out _configDeviceUnknownList);
				}

				// Each call builds new info models from the cached tree, so callers edit copies
				// and not the cached models.
				return _configModelList.Select(x => (DriverInfoModel)DeviceInfoFactory.Create(x)).ToList();
			}
		}

		private void SaveLocalSettingSync()
		{
			using (var mutex = new GlobalMutex(GlobalMutex.SettingsMutexName))
			{
				try
				{
					mutex.WaitOne();
					LocalSettingsFactory.SaveSettings(GetLocalSettingsFromModels(_configModelList));
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Метод сохранения структуры конфигурации драйвера
		/// </summary>
		/// <param name="infoModels">Информации устройств</param>
		public void SaveConfig(List<DriverInfoModel> infoModels)
		{
			lock (_configLockObj)
			{
				// The tree is reloaded only when the cache is null or empty. Otherwise SaveConfig
				// edits the tree cached by the last GetDriverInfoModels call.
				if ((_configModelList == null) || (_configModelList.Count < 1))
				{
					_configModelList?.ForEach(x => x?.Dispose());
					_configModelList = this.LoadModelList(out _configDeviceUnknownList);
				}

				var infoMap = new Dictionary<int, DeviceInfoModel>();
				var modelMap = new Dictionary<int, DeviceModel>();

				// Both maps are flat across nesting and hold only positive SDNs; Dictionary.Add
				// throws ArgumentException if an SDN appears twice.
				this.InitSaveDeviceInfoMap(infoModels, ref infoMap);
				this.InitSaveDeviceModelMap(_configModelList, ref modelMap);

				// Removal runs first and drops models whose SDN is missing from the incoming tree.
				// The apply step then updates the remaining models by SDN and adds devices whose
				// SDN is below 1.
				this.RemoveDevicesConfigTreeRecursive(_configModelList, infoMap);
				this.ApplySettingsConfigTreeRecursive(null, infoModels, modelMap);

				// Every root model is flagged as changed before the cloned device list is saved to
				// the core.
				foreach (var model in _configModelList)
				{
					model.SetChangedFlag();
				}
				this.DeviceManager.SaveLogicDeviceList(_configDeviceUnknownList);
				
				// Local settings are taken from the config models after the core save, still
				// inside the lock.
				SaveLocalSettingSync();
			}
		}

		/// <summary>
		/// Метод рекурсивного размещения элементов конфигурации по иерархии
		/// </summary>
		/// <param name="parent">Родительская модель</param>
		/// <param name="infoList">Список информаций устройств на что обновить настройки</param>
		/// <param name="deviceMap">Информационный контейнер с текущими настройками</param>
		private void ApplySettingsConfigTreeRecursive(
			DeviceModel parent,
			IEnumerable<DeviceInfoModel> infoList,
			Dictionary<int, DeviceModel> deviceMap)
		{
			foreach (var info in infoList)
			{
				// An SDN below 1 marks a new device. At the top level parent is null, so newModel
				// is null too: nothing is added and its nested new devices are skipped as well.
				if (info.Sdn < 1)
				{
					var newModel = parent?.AddNestedDevice(info);
					newModel?.UpdateModel(info);

					this.ApplySettingsConfigTreeRecursive(
						newModel,
						info.GetNested(),
						deviceMap);
				}
				else
				{
					// An existing SDN that is not in the model map is skipped together with its
					// whole subtree.
					if (deviceMap.TryGetValue(info.Sdn, out DeviceModel currentModel))
					{
						currentModel?.UpdateModel(info);
						this.ApplySettingsConfigTreeRecursive(
							currentModel,
							info.GetNested(),
							deviceMap);
					}
				}
			}
		}

		/// <summary>
		/// Метод удаления устройств из модели, которых нет в конфигурации
		/// </summary>
		/// <param name="deviceModels">Модели устройств</param>
		/// <param name="infoMap">Информации устройств</param>
		private void RemoveDevicesConfigTreeRecursive(
			IEnumerable<DeviceModel> deviceModels,
			Dictionary<int, DeviceInfoModel> infoMap)
		{
			if (deviceModels == null) return;

			var doRemove = new List<DeviceModel>();
			foreach (var model in deviceModels)
			{
				// A model whose positive SDN is absent from infoMap is queued and its subtree is
				// not visited; models with SDN 0 or less are kept and searched.
				if (model.SDN > 0 && !infoMap.TryGetValue(model.SDN, out var _))
				{
					doRemove.Add(model);
					continue;
				}

				this.RemoveDevicesConfigTreeRecursive(model.NestedDeviceList, infoMap);
			}

			// Removal happens after the loop so that the collection being enumerated is not
			// changed during enumeration.
			foreach (var model in doRemove)
			{
				model.Parent.RemoveNestedDevice(model);
			}
		}

		/// <summary>
		/// Метод инициализации контейнера Информаций устройств
		/// </summary>
		/// <param name="infoList">Списко информаций устройств</param>
		/// <param name="map">Контейнер данных</param>
		private void InitSaveDeviceInfoMap(IEnumerable<DeviceInfoModel> infoList, ref Dictionary<int, DeviceInfoModel> map)
		{
			if (infoList == null) return;

			// The filter runs before recursion, so children of an info with an SDN below 1 never
			// enter the map.
			foreach (var info in infoList.Where(info => info.Sdn > 0))
			{
				map.Add(info.Sdn, info);
				this.InitSaveDeviceInfoMap(info.GetNested(), ref map);
			}
		}

		/// <summary>
		/// Метод инициализации контейнера Моделей устройств
		/// </summary>
		/// <param name="modelList">Списко моделей устройств</param>
		/// <param name="map">Контейнер данных</param>
		private void InitSaveDeviceModelMap(IEnumerable<DeviceModel> modelList, ref Dictionary<int, DeviceModel> map)
		{
			if (modelList == null) return;

			foreach (var model in modelList.Where(x => x.SDN > 0))
			{
				map.Add(model.SDN, model);
				this.InitSaveDeviceModelMap(model.NestedDeviceList, ref map);
			}
		}

		#region Methods

		public void LoadDevices()
		{
			_deviceMap.Clear();
			// The cloned list is discarded here. Previous working models are not disposed in this
			// method; ReloadDevices calls DoneDevices first for that.
			_workModelList = this.LoadModelList(out var clonedSubDeviceList);

			this.RootDeviceList = new List<Device>(_workModelList.Select(x => DeviceFactory.Create(x, null, this)));
			InitDeviceMap(this.RootDeviceList);
		}

		private void InitDeviceMap(IEnumerable<Device> devicesList)
		{
			foreach (var device in devicesList)
			{
				if (device?.NestedDeviceList?.Count > 0)
				{
					// Children are added before their parent; a duplicate SDN makes Dictionary.Add
					// throw.
					InitDeviceMap(device.NestedDeviceList);
				}

				_deviceMap.Add(device.SDN, device);
			}
		}

		/// <summary>
		/// Заново подгружает список устройств
		/// </summary>
		public void ReloadDevices()
		{
			this.DoneDevices();
			this.LoadDevices();
		}

		/// <summary>
		/// Метод уведомляет всех клиентов в системе об остановке драйвера
		/// </summary>
		public void ExitDevices()
		{
			try
			{
				// Returning inside try also skips saving the open windows; any exception in this
				// method is swallowed.
				if (this.RootDeviceList == null) return;
				foreach (var device in this.RootDeviceList)
				{
					device?.Exit();
				}

				if (!Messenger.IsDriverHost)
				{
					OpenWindows?.Save();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Метод останова всех устройств в системе
		/// </summary>
		public void DoneDevices()
		{
			try
			{
				if (RootDeviceList != null)
				{
					// Every root gets DoDone before any root gets Done, in two separate passes.
					RootDeviceList.ForEach(x => x?.DoDone());
					RootDeviceList.ForEach(x => x?.Done());
					RootDeviceList.Clear();
				}

				_deviceMap.Clear();
				// The working models are disposed, but the field still refers to them until
				// LoadDevices replaces it.
				_workModelList?.ForEach(x => x?.Dispose());
			}
			catch (Exception e)
			{
				Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException,
					LoggerMsgLevel.Release);
			}
		}

		public void Relicense()
		{
			try
			{
				// The licence is recomputed against the working models, not the configuration
				// models.
				License?.Relicense(this._workModelList);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Метод поиска устройств по SDN
		/// </summary>
		/// <param name="sdn">SDN устройства</param>
		/// <returns>Устройство, которое искали по SDN</returns>
		public Device GetDeviceBySdn(int sdn)
		{
			Device result = null;
			_deviceMap.TryGetValue(sdn, out result);
			return result;
		}

		public int GetDeviceStateBySdn(int sdn)
		{
			var device = GetDeviceBySdn(sdn);
			// An SDN not found in _deviceMap gives DevIconState.Not instead of a device state.
			if (device != null)
			{
				return (int)device.DevState;
			}

			// An unknown SDN gives the same state that the messenger uses for an inactive icon.
			return DevIconState.Not;
		}

		/// <summary>
		/// Parsing uses the invariant culture. On failure the error is logged and local current
		/// time is returned, so callers cannot tell a bad string from the present moment.
		/// </summary>
		public DateTime DateTimeFromString(string dateTime, string format = "d.MM.yyyy H:m:s")
		{
			try
			{
				return DateTime.ParseExact(dateTime, format, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException,
					LoggerMsgLevel.Release);
				return DateTime.Now;
			}
		}

		#endregion Methods

		/// <summary>
		/// Devices stop before the licence and GUI are released, and the client thread is joined
		/// and the client's pipe closed before the messenger is cleared.
		/// </summary>
		public void Done()
		{
			// Devices stop first so that nothing uses the licence or GUI after they are released.
			this.DoneDevices();

			this.License?.Dispose();
			this.License = null;

			this._gui?.Done();
			this._gui = null;

			StopCheckClient();
			_clientHostProxy.Dispose();

			this.Messenger = null;
		}

		public void PlayArchive(int sdn, DateTime date)
		{
			var archiveCamera = this.GetDeviceBySdn(sdn) as Camera;
			archiveCamera?.OpenArchive(date);
		}

		public void ShowVideo(int sdn, bool isReaction)
		{
			// Without a GUI nothing opens. A reaction-triggered call is ignored while the
			// configuration window is open, but a manual call still opens live video.
			if (this._gui == null || (this._gui.IsConfigOpen & isReaction)) return;

			var camera = this.GetDeviceBySdn(sdn) as Camera;
			camera?.OpenLive(isReaction, true);
		}

		public void StartRecord(int sdn)
		{
			try
			{
				(this.GetDeviceBySdn(sdn) as Camera)?.StartRecord();
			}
			catch (Exception ex)
			{
				Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException,
					LoggerMsgLevel.Release);
			}
		}

		public void StopRecord(int sdn)
		{
			try
			{
				(this.GetDeviceBySdn(sdn) as Camera)?.StopRecord();
			}
			catch (Exception ex)
			{
				Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException,
					LoggerMsgLevel.Release);
			}
		}

		public void RecordFragment(int sdn)
		{
			(this.GetDeviceBySdn(sdn) as Camera)?.RecordFragment();
		}

		/// <summary>
		/// Without an explicit speed, the preset is called at speed 60.
		/// </summary>
		public void CallPtz(int sdn, int presetNum, int ptzSpeed = 60)
		{
			(this.GetDeviceBySdn(sdn) as Camera)?.PresetCall(presetNum, ptzSpeed);
		}

		public void ExecutePtzCommand(int sdn, PtzCommand cmd, int speed)
		{
			(this.GetDeviceBySdn(sdn) as Camera)?.ExecutePtzCommand(cmd, speed);
		}

		public void ShowPtz(int sdn)
		{
			var cam = this.GetDeviceBySdn(sdn) as Camera;
			if (cam == null) return;
			// The GUI receives a copy of the camera's name, input, SDN and PTZ flag.
			this._gui.ShowPtz(new GuiCamInfo
			{
				Name = cam.Name,
				Input = cam.Input,
				Sdn = cam.SDN,
				IsPtz = cam.IsPtz
			});
		}

		public void UserActionExecute(int sdn, int action)
		{
			(this.GetDeviceBySdn(sdn) as Registrator)?.RunMacros(action);
		}

		public void ShowAll(bool visible)
		{
			try
			{
				// A null RootDeviceList or a root that is not a DriverDevice ends in the catch,
				// which logs the error, and then the GUI is not updated.
				foreach (var device in this.RootDeviceList.Cast<DriverDevice>())
				{
					device?.ShowAll(visible);
				}

				this._gui.ShowAll(visible);
			}
			catch (Exception ex)
			{
				Logger.WriteEntry(ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException,
					LoggerMsgLevel.Release);
			}
		}

		public void CloseAll()
		{
			// Unlike ShowAll, any exception here reaches the caller.
			foreach (var device in this.RootDeviceList.Cast<DriverDevice>())
			{
				device?.CloseAll(false);
			}

			this._gui.CloseAll();
		}

		/// <summary>
		/// Expects an XML root with a "time" attribute in "d.MM.yyyy H:mm:ss" format and a
		/// "devices" element whose children carry "sdn". Errors in the root or time reach the
		/// caller, while a bad device entry is logged and the loop continues.
		/// </summary>
		public void PlayArchive(string param)
		{
			if (string.IsNullOrEmpty(param)) return;

			var rootXmlElement = System.Xml.Linq.XElement.Parse(param);
			var dateTime =
				DateTime.ParseExact(rootXmlElement.Attribute("time")?.Value, "d.MM.yyyy H:mm:ss",
					System.Globalization.CultureInfo.InvariantCulture);

			var devices = rootXmlElement.Element("devices");
			var xElements = devices.Elements();
			foreach (var dev in xElements)
			{
				try
				{
					var devSdn = int.Parse(dev.Attribute("sdn").Value);
					this.PlayArchive(devSdn, dateTime);
				}
				catch (Exception ex)
				{
					Logger.WriteEntry(ex.Message + ex.StackTrace, LoggerMsgLevel.Release);
				}
			}
		}

		public void ShowConfig()
		{
			this._gui.ShowConfig();
		}

		#region ClientCheck

		/// <summary>
		/// A non-null _clientCheckCts means the check thread has been started, and StartCheckClient
		/// uses it as its guard.
		/// </summary>
		private CancellationTokenSource _clientCheckCts;
		private Thread _clientCheckThread;
		private DrvGui _gui;
		private ClientHostProxy _clientHostProxy;

		private void StartCheckClient()
		{
			if (_clientCheckCts != null)
			{
				return;
			}

			_clientCheckThread =
				new Thread(CheckClientRoutine) { Name = "SecurOsClientCheckThread" };
			// The check thread runs in a multithreaded apartment.
			_clientCheckThread.SetApartmentState(ApartmentState.MTA);

			_clientCheckCts = new CancellationTokenSource();
			_clientCheckThread.Start(_clientCheckCts.Token);
		}

		private void StopCheckClient()
		{
			if (_clientCheckCts == null)
			{
				return;
			}

			// Fields are cleared before cancelling, so a second StopCheckClient call returns at
			// once.
			var cts = _clientCheckCts;
			var thread = _clientCheckThread;
			_clientCheckThread = null;
			_clientCheckCts = null;

			cts.Cancel();
			// Join waits for the routine to leave its loop before the token source is disposed.
			thread?.Join();

			cts.Dispose();
		}

		private void CheckClientRoutine(object state)
		{
			var cancel = (CancellationToken)state;
			while (!cancel.IsCancellationRequested)
			{
				try
				{
					// Only a disconnected proxy is reconnected. After a successful connect, each
					// root device is told that the client started and receives the token.
					if (!_clientHostProxy.Connected)
					{
						var connect = _clientHostProxy.Connect();
						if (RootDeviceList != null && connect)
						{
							foreach (var device in RootDeviceList.Cast<DriverDevice>())
							{
								device.OnClientStarted(cancel);
							}
						}
					}


					// The wait ends early on cancellation by throwing OperationCanceledException,
					// which breaks the loop.
					Task.Delay(5000, cancel).Wait(cancel);
				}
				catch (OperationCanceledException)
				{
					break;
				}
				catch (Exception e)
				{
					Logger.WriteEntry(e.Message + "\r\n" + e.StackTrace + "\r\n" + e.InnerException, LoggerMsgLevel.Release);
				}
			}
		}

		#endregion
	}
}
