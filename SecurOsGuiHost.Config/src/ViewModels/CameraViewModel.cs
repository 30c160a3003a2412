/*
 * Edits a camera device for WPF binding by wrapping a CameraModel. Bool settings pass straight
 * through to the model. Numeric settings are held as strings, so an empty field can be shown and
 * validated without losing the model's last integer. ValidateProperty checks each editable field
 * against its range. Input must also be unique among the sibling cameras of the parent
 * DvrViewModel. Licensing getters treat a camera under an inactive parent as licensed.
 */
using SecurOsGuiHost.Config.Models;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace SecurOsGuiHost.Config.ViewModels
{
    public class CameraViewModel : DeviceViewModel
    {
        #region Fields

        /// <summary>
        /// The same DeviceModel given to the base constructor, cast once; the cast throws if a
        /// different model type is passed.
        /// </summary>
        private readonly CameraModel _model;

        /// <summary>
        /// These text caches are null until Initialize copies the model values in; until then the
        /// numeric getters return null.
        /// </summary>
        private string _input;
        private string _compressImageQuality;
        private string _archiveRecordTime;
        private string _preArchiveRecordTime;

        #endregion Fields

        #region Constructors

        public CameraViewModel(DeviceModel deviceModel, DeviceViewModel parent, ConfigViewModel root) : base(deviceModel, parent, root)
        {
            _model = (CameraModel)deviceModel;
        }

        #endregion Constructors

        #region Properties

        public string ArchiveRecordTime
        {
            // An empty or null cache is returned as is, so a cleared field stays blank; otherwise
            // the model value is shown, so text "007" displays as "7".
            get => string.IsNullOrEmpty(_archiveRecordTime) ? _archiveRecordTime : _model.ArchiveRecordTime.ToString();
            set
            {
                // Text that parses to an int updates both the cache and the model. Text that is
                // not empty but does not parse, such as "abc", is ignored: nothing changes and no
                // notification is raised.
                if (int.TryParse(value, out int result))
                {
                    // The setter skips only when both the model value and the exact text match.
                    // "007" after "7" still stores the new text and notifies, although the model
                    // keeps 7.
                    if (_model.ArchiveRecordTime == result && string.Equals(_archiveRecordTime, value))
                        return;

                    _archiveRecordTime = value;
                    _model.ArchiveRecordTime = result;
                    OnPropertyChanged(nameof(ArchiveRecordTime));
                }
                else
                {
                    // Clearing the field empties only the cache and leaves the model's old number
                    // in place; validation then reports the empty value.
                    if (string.IsNullOrEmpty(value))
                    {
                        _archiveRecordTime = value;
                        OnPropertyChanged(nameof(ArchiveRecordTime));
                    }
                }
            }
        }

        public string PreArchiveRecordTime
        {
            get => string.IsNullOrEmpty(_preArchiveRecordTime) ? _preArchiveRecordTime : _model.PreArchiveRecordTime.ToString();
            set
            {
                if (int.TryParse(value, out int result))
                {
                    if (_model.PreArchiveRecordTime == result && string.Equals(_preArchiveRecordTime, value))
                        return;

                    _preArchiveRecordTime = value;
                    _model.PreArchiveRecordTime = result;
                    OnPropertyChanged(nameof(PreArchiveRecordTime));
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        _preArchiveRecordTime = value;
                        OnPropertyChanged(nameof(PreArchiveRecordTime));
                    }
                }
            }
        }

        public override bool NeedViewLicense => true;

        /// <summary>
        /// Same string caching as ArchiveRecordTime. The text read here is compared with sibling
        /// cameras when the value is validated.
        /// </summary>
        public string Input
        {
            get => string.IsNullOrEmpty(_input) ? _input : _model.Input.ToString();
            set
            {
                if (int.TryParse(value, out int result))
                {
                    if (_model.Input == result && string.Equals(_input, value))
                        return;

                    _input = value;
                    _model.Input = result;
                    OnPropertyChanged(nameof(Input));
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        _input = value;
                        OnPropertyChanged(nameof(Input));
                    }
                }
            }
        }

        public bool AlarmEnabled
        {
            get => _model.AlarmEnabled;
            set
            {
                if (_model.AlarmEnabled == value)
                    return;

                _model.AlarmEnabled = value;
                OnPropertyChanged(nameof(AlarmEnabled));
            }
        }

        public bool SaveEventImage
        {
            get => _model.SaveEventImage;
            set
            {
                if (_model.SaveEventImage == value)
                    return;

                _model.SaveEventImage = value;
                OnPropertyChanged(nameof(SaveEventImage));
            }
        }

        public bool CompressEventImage
        {
            get => _model.CompressEventImage;
            set
            {
                if (_model.CompressEventImage == value)
                    return;

                _model.CompressEventImage = value;
                OnPropertyChanged(nameof(CompressEventImage));
            }
        }

        /// <summary>
        /// Same string caching as ArchiveRecordTime; the accepted range, 1 to 100, is enforced only
        /// in ValidateProperty.
        /// </summary>
        public string CompressImageQuality
        {
            get => string.IsNullOrEmpty(_compressImageQuality) ? _compressImageQuality : _model.CompressImageQuality.ToString();
            set
            {
                if (int.TryParse(value, out int result))
                {
                    if (_model.CompressImageQuality == result && string.Equals(_compressImageQuality, value))
                        return;

                    _compressImageQuality = value;
                    _model.CompressImageQuality = result;
                    OnPropertyChanged(nameof(CompressImageQuality));
                }
                else
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        _compressImageQuality = value;
                        OnPropertyChanged(nameof(CompressImageQuality));
                    }
                }
            }
        }    

        public bool TokenRecognitionEnabled
        {
            get => _model.TokenRecognitionEnabled;
            set
            {
                if (_model.TokenRecognitionEnabled == value)
                    return;

                _model.TokenRecognitionEnabled = value;
                OnPropertyChanged(nameof(TokenRecognitionEnabled));
            }
        }

        public bool FullSpeedRecognizerType
        {
            get => _model.FullSpeedRecognizerType;
            set
            {
                if (_model.FullSpeedRecognizerType == value)
                    return;

                _model.FullSpeedRecognizerType = value;
                OnPropertyChanged(nameof(FullSpeedRecognizerType));
            }
        }

        public bool ApporoachIsEntrance
        {
            get => _model.ApporoachIsEntrance;
            set
            {
                if (_model.ApporoachIsEntrance == value)
                    return;

                _model.ApporoachIsEntrance = value;
                OnPropertyChanged(nameof(ApporoachIsEntrance));
            }
        }

        public bool EntranceIsForbiddenDirection
        {
            get => _model.EntranceIsForbiddenDirection;
            set
            {
                if (_model.EntranceIsForbiddenDirection == value)
                    return;

                _model.EntranceIsForbiddenDirection = value;
                OnPropertyChanged(nameof(EntranceIsForbiddenDirection));
            }
        }

        public bool DepartureIsForbiddenDirection
        {
            get => _model.DepartureIsForbiddenDirection;
            set
            {
                if (_model.DepartureIsForbiddenDirection == value)
                    return;

                _model.DepartureIsForbiddenDirection = value;
                OnPropertyChanged(nameof(DepartureIsForbiddenDirection));
            }
        }

        public bool UseInternalClasification
        {
            get => _model.UseInternalClasification;
            set
            {
                if (_model.UseInternalClasification == value)
                    return;

                _model.UseInternalClasification = value;
                OnPropertyChanged(nameof(UseInternalClasification));
            }
        }

        public bool AnalyticEnabled
        {
            get => _model.AnalyticEnabled;
            set
            {
                if (_model.AnalyticEnabled == value)
                    return;

                _model.AnalyticEnabled = value;
                OnPropertyChanged(nameof(AnalyticEnabled));
            }
        }

        public override bool IsAvalyticLicensed
        {
            // True when the parent is inactive, or when neither analytics nor token recognition is
            // on, or when the analytic license reports the device as licensed. For example, with
            // the parent active, AnalyticEnabled true and AnalyticLicense null, the result is
            // false.
            get => !Parent.IsActive || !(AnalyticEnabled || TokenRecognitionEnabled) || _model?.AnalyticLicense?.IsDeviceLicensed == true;
            set
            {
                // With no analytic license object the value is not stored, but the change
                // notification is still raised so bindings re-read the computed getter.
                if (_model.AnalyticLicense != null)
                {
                    if (_model.AnalyticLicense.IsDeviceLicensed == value)
                        return;

                    _model.AnalyticLicense.IsDeviceLicensed = value;
                }
                OnPropertyChanged(nameof(IsAvalyticLicensed));
            }
        }

        public CameraModel Model => _model;

        public override bool IsDeviceLicensed
        {
            // A camera under an inactive parent always reads as licensed; otherwise the device
            // model's flag is returned.
            get => !Parent.IsActive || DeviceModel.IsDeviceLicensed;
            set
            {
                if (DeviceModel.IsDeviceLicensed == value)
                    return;

                DeviceModel.IsDeviceLicensed = value;
                OnPropertyChanged(nameof(IsDeviceLicensed));
            }
        }

        #endregion Properties

        #region Methods

        protected override bool CanAddNestedDevice() => false;

        /// <summary>
        /// Removal is refused while there is no root or while the root is in EditableBlockMode.
        /// </summary>
        protected override bool CanRemoveDevice()
        {
            if (Root == null || Root.EditableBlockMode)
                return false;

            return true;
        }

        /// <summary>
        /// Errors are logged and not thrown, so a failure can leave the text caches unset and the
        /// numeric getters returning null.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                base.Initialize();

                // A camera under an inactive parent is forced inactive as well.
                if (!Parent.IsActive)
                    IsActive = false;

                // Seeds the text caches from the model so the getters, which return blanks for
                // empty caches, show the stored numbers.
                _input = _model?.Input.ToString();
                _compressImageQuality = _model?.CompressImageQuality.ToString();
                _archiveRecordTime = _model?.ArchiveRecordTime.ToString();
                _preArchiveRecordTime = _model?.PreArchiveRecordTime.ToString();
            }
            catch (Exception e)
            {
                Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException, LoggerMsgLevel.Release);
            }
        }

        protected override bool RemoveDevice()
        {
            try
            {
                // After a successful base removal, a DvrViewModel parent is told to update its
                // available camera list with this camera; any exception is logged and reported as
                // false.
                if (base.RemoveDevice())
                {
                    (Parent as DvrViewModel)?.UpdateAvailableCamsList(this);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException, LoggerMsgLevel.Release);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the changed property is IsActive.
        /// </summary>
        public override bool CheckEmptyPropertyChanged(PropertyChangedEventArgs args) => args.PropertyName.Equals(nameof(IsActive));

        /// <summary>
        /// Only Input is checked here; the other fields are validated as their own change
        /// notifications reach ValidateProperty.
        /// </summary>
        public override void ValidateAll()
        {
            ValidateProperty(nameof(Input));
        }

        /// <summary>
        /// Each call first drops the previous messages for the property. ErrorsChanged is raised
        /// only when new messages are added. An exception is logged, and any messages already added
        /// are kept.
        /// </summary>
        protected override void ValidateProperty(string propertyName)
        {
            try
            {
                ClearValidationErrors(propertyName);

                var hasErrors = false;
                switch (propertyName)
                {
                    case nameof(Input):
                        // Input must parse as an int from 0 to 999999999; an empty field fails the
                        // parse and gets the range message.
                        if (!int.TryParse(Input, out int input) || input < 0 || input > 999999999)
                        {
                            hasErrors = true;
                            AddValidationError(propertyName, "Значение поля должно быть в диапазоне от 0 до 999999999");
                        }
                        else
                        {
                            // Looks for another camera under the same DvrViewModel whose Input
                            // text is equal. If two cameras both hold "3", the one being validated
                            // gets an error naming the other. The cast throws if the parent is not
                            // a DvrViewModel, and the catch below logs it.
                            var usedCam = (Parent as DvrViewModel).NestedDeviceList.Cast<CameraViewModel>().FirstOrDefault(x => Input.Equals(x.Input) && !Equals(x));
                            if (usedCam != null)
                            {
                                hasErrors = true;
                                AddValidationError(propertyName, "Видеовход уже использует " + usedCam.Name);
                            }
                        }
                        break;
                    case nameof(CompressImageQuality):
                        // Quality must parse as an int from 1 to 100.
                        if (!int.TryParse(CompressImageQuality, out int compressImageQuality) || compressImageQuality < 1 || compressImageQuality > 100)
                        {
                            hasErrors = true;
                            AddValidationError(propertyName, "Значение поля должно быть в диапазоне от 1 до 100");
                        }
                        break;
                    case nameof(ArchiveRecordTime):
                        // An empty archive time gets its own emptiness message; otherwise it must
                        // parse as an int from 1 to 600.
                        if (string.IsNullOrEmpty(ArchiveRecordTime))
                        {
                            hasErrors = true;
                            AddValidationError(propertyName, "Значение поля не должно быть пустым");
                        }
                        else
                        {
                            if (!int.TryParse(ArchiveRecordTime, out int archiveRecordTime) || archiveRecordTime < 1 || archiveRecordTime > 600)
                            {
                                hasErrors = true;
                                AddValidationError(propertyName, "Значение поля должно быть в диапазоне от 1 до 600");
                            }
                        }
                        break;
                    case nameof(PreArchiveRecordTime):
                        // Pre-archive time must parse as an int from 0 to 60; an empty value fails
                        // the parse and gets the range message.
                        if (!int.TryParse(PreArchiveRecordTime, out int preArchiveRecordTime) || preArchiveRecordTime < 0 || preArchiveRecordTime > 60)
                        {
                            hasErrors = true;
                            AddValidationError(propertyName, "Значение поля должно быть в диапазоне от 0 до 60");
                        }
                        break;
                    // Name may not be null or empty.
                    case nameof(Name):
                        if (string.IsNullOrEmpty(Name))
                        {
                            hasErrors = true;
                            AddValidationError(propertyName, "Значение поля не должно быть пустым");
                        }
                        break;
                    default:
                        break;
                }
                // The event is raised only when a message was added.
                if (hasErrors)
                    RaiseErrorsChanged(propertyName);
            }
            catch (Exception e)
            {
                Logger.WriteEntry(e.Message + "\n" + e.StackTrace + "\n" + e.InnerException, LoggerMsgLevel.Release);
            }
        }

        #endregion Methods
    }
}
