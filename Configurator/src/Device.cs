/*
 * Holds one device's connection and display settings as change-notifying properties, and opens and
 * closes the DataFeeder and views used to talk to it over the configured serial port. Every setter
 * returns early when the value is unchanged and otherwise raises PropertyChanged, so bound UI
 * refreshes only on real changes. OpenFeederEnableEeprom may first enable EEPROM writes on a
 * feeder and then hands that same feeder to OpenFeeder, and CloseFeeder releases whatever either
 * one returned. IsOnline and both open methods dereference port, so it has to be assigned before
 * any of them is used. CloseViews disconnects McFvc and then closes the views given to InitViews.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Configurator.Annotations;
using Configurator.Helpers;
using FvcLcpLib;

namespace Configurator {
    public class Device : IDevice, INotifyPropertyChanged {

        private int mAddress;
        /// <summary>
        /// Independent of mTimeOut, which defaults to 500; only the lowercase timeout property
        /// reads or writes this field, so setting one never changes the other.
        /// </summary>
        private int mTimeout;
        private bool mVersion3;
        /// <summary>
        /// Starts as Undefined, so DevicetypeString returns "Undefined" until DeviceType is
        /// assigned.
        /// </summary>
        private DeviceType mDeviceType = DeviceType.Undefined;
        private bool mIsMobile;
        private string mApName;
        private string mPassword;
        private Port mPort;
        private IFVC mFvc;
        private string mName;
        private string mComment;
        private bool mIsWork;
        private int mTimeOut = 500;
        private int mRetry = 2;
        private int mRetryDelay = 200;
        private int mDelay = 5;
        private int mCheckTimeOut = 500;
        private int mStartDelay;
        private int mHoldingCount;
        private int mInputCount;
        private int mMaxAddressRange;
        private bool mReadSingle;
        private bool mWriteSingle;
        private DataFeeder.Protocol mConnectionProtocol;
        private int mActiveSetup;


        public int address {
            get { return mAddress; }
            set {
                if (mAddress == value) return;
                mAddress = value;
                OnPropertyChanged(nameof(address));
            }
        }

        public int timeout {
            get { return mTimeout; }
            set {
                if (mTimeout == value) return;
                mTimeout = value;
                OnPropertyChanged(nameof(timeout));
            }
        }

        /// <summary>
        /// Stored separately from DeviceType; setting either property leaves the other unchanged.
        /// </summary>
        [Obsolete("Заменить на DeviceType")]
        public bool version3 {
            get { return mVersion3; }
            set {
                if (mVersion3 == value) return;
                mVersion3 = value;
                OnPropertyChanged(nameof(version3));
            }
        }


        /// <summary>
        /// Computed from DeviceType with no field of its own, so it never raises a change
        /// notification itself; the DeviceType setter announces it instead. Any enum value not
        /// listed, Undefined included, yields "Undefined".
        /// </summary>
        public string DevicetypeString {
            get {
                switch (DeviceType) {
                    case DeviceType.fvc1:
                    return "ПЧВ1,2";
                    
                    case DeviceType.fvc3:
                    return "ПЧВ3";
                    
                    case DeviceType.fvc_m01:
                    return "ПЧВ1[М01]";
                    
                    case DeviceType.fvc3_m01:
                    return "ПЧВ3[М01]";
                    
                    case DeviceType.fvc0_m01:
                    return "ПЧВ0[М01]";
                    
                    case DeviceType.VFD1_m01:
                    return "VFD1";
                    
                    default:
                    return "Undefined";
                } //switch
            } //get
        } //DevicetypeString

        public DeviceType DeviceType {
            get { return mDeviceType; }
            set {
                if (mDeviceType == value) return;
                mDeviceType = value;
                // Raised before DeviceType's own notification so that bindings to the label also
                // refresh; because DevicetypeString has no setter, the label would otherwise stay
                // stale.
                OnPropertyChanged(nameof(DevicetypeString));
                OnPropertyChanged(nameof(DeviceType));
            }
        }

        public bool isMobile {
            get { return mIsMobile; }
            set {
                if (mIsMobile == value) return;
                mIsMobile = value;
                OnPropertyChanged(nameof(isMobile));
            }
        }

        public string ApName {
            get { return mApName; }
            set {
                // Ordinal comparison: "Ap" and "ap" count as different, so a change of case alone
                // still notifies, while two nulls count as equal.
                if (string.Equals(mApName, value, StringComparison.Ordinal)) return;
                mApName = value;
                OnPropertyChanged(nameof(ApName));
            }
        }

        public string Password {
            get { return mPassword; }
            set {
                if (string.Equals(mPassword, value, StringComparison.Ordinal)) return;
                mPassword = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public Port port {
            get { return mPort; }
            set {
                // Static object.Equals is true for the same instance or for two nulls, and
                // otherwise defers to Port's Equals, so replacing the port with an equal one
                // raises nothing.
                if (Equals(mPort, value)) return;
                mPort = value;
                OnPropertyChanged(nameof(port));
            }
        }

        /// <summary>
        /// The port's "not offline"; the port must be set first.
        /// </summary>
        public bool IsOnline {
            get { return !port.isOffline; }
            // Writes straight to the port and raises no PropertyChanged on Device, so bindings to
            // IsOnline are not refreshed by this setter.
            set { port.isOffline = !value; }
        }

        public IFVC McFvc {
            get { return mFvc; }
            set {
                if (Equals(mFvc, value)) return;
                mFvc = value;
                OnPropertyChanged(nameof(McFvc));
            }
        }

        public string Name {
            get { return mName; }
            set {
                if (string.Equals(mName, value, StringComparison.Ordinal)) return;
                mName = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Comment {
            get { return mComment; }
            set {
                if (string.Equals(mComment, value, StringComparison.Ordinal)) return;
                mComment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public bool IsWork {
            get { return mIsWork; }
            set {
                if (mIsWork == value) return;
                mIsWork = value;
                OnPropertyChanged(nameof(IsWork));
            }
        }

        public int TimeOut {
            get { return mTimeOut; }
            set {
                if (mTimeOut == value) return;
                mTimeOut = value;
                OnPropertyChanged(nameof(TimeOut));
            }
        }

        public int Retry {
            get { return mRetry; }
            set {
                if (mRetry == value) return;
                mRetry = value;
                OnPropertyChanged(nameof(Retry));
            }
        }

        public int RetryDelay {
            get { return mRetryDelay; }
            set {
                if (mRetryDelay == value) return;
                mRetryDelay = value;
                OnPropertyChanged(nameof(RetryDelay));
            }
        }

        public int Delay {
            get { return mDelay; }
            set {
                if (mDelay == value) return;
                mDelay = value;
                OnPropertyChanged(nameof(Delay));
            }
        }

        public int CheckTimeOut {
            get { return mCheckTimeOut; }
            set {
                if (mCheckTimeOut == value) return;
                mCheckTimeOut = value;
                OnPropertyChanged(nameof(CheckTimeOut));
            }
        }

        public int StartDelay {
            get { return mStartDelay; }
            set {
                if (mStartDelay == value) return;
                mStartDelay = value;
                OnPropertyChanged(nameof(StartDelay));
            }
        }

        public int HoldingCount {
            get { return mHoldingCount; }
            set {
                if (mHoldingCount == value) return;
                mHoldingCount = value;
                OnPropertyChanged(nameof(HoldingCount));
            }
        }

        public int InputCount {
            get { return mInputCount; }
            set {
                if (mInputCount == value) return;
                mInputCount = value;
                OnPropertyChanged(nameof(InputCount));
            }
        }

        public int MaxAddressRange {
            get { return mMaxAddressRange; }
            set {
                if (mMaxAddressRange == value) return;
                mMaxAddressRange = value;
                OnPropertyChanged(nameof(MaxAddressRange));
            }
        }

        public bool ReadSingle {
            get { return mReadSingle; }
            set {
                if (mReadSingle == value) return;
                mReadSingle = value;
                OnPropertyChanged(nameof(ReadSingle));
            }
        }

        public bool WriteSingle {
            get { return mWriteSingle; }
            set {
                if (mWriteSingle == value) return;
                mWriteSingle = value;
                OnPropertyChanged(nameof(WriteSingle));
            }
        }

        public DataFeeder.Protocol ConnectionProtocol {
            get { return mConnectionProtocol; }
            set {
                if (mConnectionProtocol == value) return;
                mConnectionProtocol = value;
                OnPropertyChanged(nameof(ConnectionProtocol));
            }
        }

        public int ActiveSetup {
            get { return mActiveSetup; }
            set {
                if (mActiveSetup == value) return;
                mActiveSetup = value;
                OnPropertyChanged(nameof(ActiveSetup));
            }
        }

        public string projectFileName {
            get { return mProjectFileName; }
            set {
                if (string.Equals(mProjectFileName, value, StringComparison.Ordinal)) return;
                mProjectFileName = value;
                OnPropertyChanged(nameof(projectFileName));
            }
        }

        /// <summary>
        /// Null until LoadSettings runs; each call replaces it with a new document.
        /// </summary>
        public XmlDocument settings;

        /// <summary>
        /// A null name falls back to Program.projectFileName. Assigning through the property does
        /// raise PropertyChanged, but no handler can be attached yet during construction.
        /// </summary>
        public Device(string fileName = null) {
            if (fileName == null)
                fileName = Program.projectFileName;
            this.projectFileName = fileName;
        }

        public void LoadSettings(string file) {
            // Assigned before Load, so if loading throws, settings is left as a new empty document
            // rather than the previous one.
            settings = new XmlDocument();

            // Resolves file next to the project file. For a relative projectFileName "proj\a.cfg"
            // and file "s.xml", the path is made absolute against the current directory, its
            // folder is taken, and "\s.xml" is appended. The backslash separator is hard-coded.
            settings.Load(Path.GetDirectoryName(Path.GetFullPath(projectFileName)) + "\\" + file);


        }

        public virtual DataFeeder OpenFeederEnableEeprom() {
            DataFeeder feeder = new DataFeeder();

            // The feeder is created first, but an offline port returns null before any EEPROM or
            // Init call is made.
            if (port.isOffline) return null;
            // fvc_m01 and fvc3_m01 skip the EEPROM step and go straight to OpenFeeder. Every other
            // type, Undefined included, must first succeed in EnableEepromWrite, which receives
            // only the serial settings, the address and TimeOut.
            if (DeviceType != DeviceType.fvc_m01 && DeviceType != DeviceType.fvc3_m01) {
                if (
                !feeder.EnableEepromWrite(port.portname, port.baud, port.parity, port.databits, port.stopbits,
                    address, TimeOut)) return null;
            }

            // Passing the same feeder makes OpenFeeder run Init on the very instance
            // EnableEepromWrite was called on, instead of creating a new one.
            return OpenFeeder(feeder);
        }

        /// <summary>
        /// readAllSetup: the values read are common to all setups (polls of actual values), so no
        /// setup number is written before a transfer.
        /// </summary>
        public virtual DataFeeder OpenFeeder(DataFeeder existingFeeder = null, bool readAllSetup = false) {
            // A supplied feeder is reused as is, and a new one is made only when none is given; in
            // both cases the offline check below still returns null.
            var feeder = existingFeeder ?? new DataFeeder();
            if (port.isOffline) return null;
            // The link uses TimeOut, Delay, Retry and RetryDelay (defaults 500, 5, 2 and 200). The
            // lowercase timeout is not passed. Callers must handle null, which means offline or a
            // failed Init. A background poll opens it without error messages.
            if (!feeder.Init(DeviceType, port.portname, port.baud, port.parity, port.databits, port.stopbits,
                address, TimeOut, Delay, Retry, RetryDelay, ConnectionHelper.IsExistTwoSetups(this) && !readAllSetup, ConnectionProtocol, DataFeeder.InBackground))
                return null;
            // Reached only after Init succeeds. The two-setup flag passed to Init was true only
            // when ConnectionHelper reports two setups for this device and readAllSetup is false.
            return feeder;
        }

        public virtual void CloseFeeder(DataFeeder df) {
            // Accepts null, so the null that OpenFeeder or OpenFeederEnableEeprom may return can
            // be passed back here without a check.
            df?.Uninit();
        }

        public IView[] Views {
            get { return mViews; }
            private set {
                // Arrays compare by reference here, so passing the same array again raises nothing
                // even if its elements have changed.
                if (Equals(mViews, value)) return;
                mViews = value;
                OnPropertyChanged(nameof(Views));
            }
        }

        public int SelectedViewIndex {
            get { return mSelectedViewIndex; }
            set {
                if (mSelectedViewIndex == value) return;
                mSelectedViewIndex = value;
                OnPropertyChanged(nameof(SelectedViewIndex));
            }
        }

        private IView[] mViews;
        private int mSelectedViewIndex;
        private string mProjectFileName;

        public void CloseViews() {
            if (McFvc != null) {
                try {
                    // Waits at most one second. On a timeout the wait returns without error and
                    // the method moves on to the views; exceptions from Disconnect or its task are
                    // caught and written to the console.
                    McFvc.Disconnect().Wait(1000);
                } catch (Exception e) {
                    Console.WriteLine(e);
                }
            }

            // Views are closed but the array is kept, and null entries are skipped.
            if (Views != null)
                foreach (var view in Views) {
                    view?.Close();
                }
        }

        /// <summary>
        /// The only way to set Views from outside, since its setter is private.
        /// </summary>
        public void InitViews(IView[] views) {
            Views = views;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            // The setters pass the name explicitly; CallerMemberName fills it only when this is
            // called without an argument. With no subscribers, the null-conditional call raises
            // nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
