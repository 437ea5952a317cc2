/*
 * Finds the drive path of a CD or DVD carrying a given volume label, and keeps tracking it as
 * discs change, using WMI. The first constructor stores every compact-disc drive letter in a
 * static list and, if it finds any, starts one static event watcher for changes to those drives.
 * Later instances reuse both, and a static count lets the finalizer of the last instance stop the
 * watcher. Setting DiscLabel subscribes the instance to the watcher and runs LocateDisc, which
 * queries volume names and updates DiscPath with a PropertyChanged notification. Each watcher
 * event repeats that lookup and then raises DiscChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Threading;

namespace Providers
{
    public class DiscFinder : INotifyPropertyChanged
    {
        /// <summary>
        /// Null means no label is tracked; the DiscLabel setter uses the change from null to
        /// non-null to decide when to subscribe to watcher events.
        /// </summary>
        private string m_strDiscLabel = null;

        //ManagementEventWatcher Property
        private static ManagementEventWatcher EventWatcher
        {
            get; set;
        }

        //CDDrives Property
        private static List<string> CDDrives { get; set; }

        // Live DiscFinder instances, which share EventWatcher
        private static int s_nInstances = 0;

        //
        // Constructor
        //

        public DiscFinder()
        {
            Interlocked.Increment(ref s_nInstances);

            //Track CD drives
            DiscoverCDDrives();

            //Monitor CD drives via event watcher
            InitializeEventWatcher();
        }

        /// <summary>
        /// EventWatcher is static and shared, so only the last DiscFinder to go stops and clears it.
        /// </summary>
        ~DiscFinder()
        {
            if (Interlocked.Decrement(ref s_nInstances) == 0 && EventWatcher != null)
            {
                EventWatcher.Stop();
                EventWatcher = null;
            }
        }

        //Locates all CD drives on the system using WMI
        private void DiscoverCDDrives()
        {
            // Drives are found once per process and reused by later instances; if the query throws
            // before the list is assigned, the next constructor tries again.
            if (CDDrives != null)
                return;

            try
            {
                ManagementScope queryScope = new ManagementScope();

                ObjectQuery oq =
                    new ObjectQuery("SELECT DeviceID FROM Win32_LogicalDisk WHERE DriveType= 5");
                //5 uses CDROM for search

                //Execute the query

                ManagementObjectSearcher query =
                    new ManagementObjectSearcher(queryScope, oq);

                ManagementObjectCollection result = query.Get();
                CDDrives = new List<string>();
                foreach (ManagementObject mo in result)
                {
                    // DeviceID is the drive letter with a colon, such as D:, which both the
                    // watcher condition and LocateDisc match against.
                    CDDrives.Add(mo["DeviceID"].ToString());
                }
            }
            catch (Exception)
            {
            }

        }

        //Initialize event watcher
        private void InitializeEventWatcher()
        {
            try
            {
                // Only the first instance that finds drives builds the watcher; with no drives
                // nothing is watched, and the disc is looked up only when DiscLabel is set.
                if (CDDrives == null ||
                    CDDrives.Count == 0 ||
                    EventWatcher != null)
                    return;

                WqlEventQuery mountQuery = new WqlEventQuery();
                mountQuery.EventClassName = "__InstanceModificationEvent";
                // WMI polls for changes every three seconds, so an insertion or ejection can be
                // reported up to that long afterwards.
                mountQuery.WithinInterval = new TimeSpan(0, 0, 3);
                mountQuery.Condition =
                    "TargetInstance ISA 'Win32_LogicalDisk' and TargetInstance.DriveType = 5 and (";
                // With drives D: and E:, the finished condition ends in and
                // ((TargetInstance.DeviceId='D:') or (TargetInstance.DeviceId='E:')), so only the
                // listed drives raise events.
                for (int i = 0; i < CDDrives.Count; i++)
                {
                    if (i != 0)
                    {
                        mountQuery.Condition += " or ";
                    }
                    mountQuery.Condition +=
                        "(TargetInstance.DeviceId='" + CDDrives[i] + "')";
                }
                mountQuery.Condition += ")";
                ManagementScope scope =
                    new ManagementScope(@"root\CIMV2");
                EventWatcher = new ManagementEventWatcher(
                    scope,
                    mountQuery);
                EventWatcher.Start();
            }
            catch (Exception)
            {
                // A null watcher makes the subscribe and unsubscribe methods do nothing, and lets
                // the next instance try to build one again.
                EventWatcher = null;
            }
        }

        //Register/Unregister for events

        public void BeginHandlingDiscEvents()
        {
            if (EventWatcher != null)
            {
                // Each call adds another subscription; the DiscLabel setter calls this only when
                // the label goes from null to non-null, so each event is handled once.
                EventWatcher.EventArrived += new EventArrivedEventHandler(OnDiscStatusChanged);
            }
        }

        public void StopHandlingDiscEvents()
        {
            if (EventWatcher != null)
            {
                EventWatcher.EventArrived -= new EventArrivedEventHandler(OnDiscStatusChanged);
            }
        }

        //
        // Public Methods
        //

        public string DiscLabel
        {
            get { return m_strDiscLabel; }
            set
            {
                // A change from one label to another keeps the existing subscription; only null to
                // label subscribes, and only label to null unsubscribes.
                if (m_strDiscLabel == null && value != null)
                {
                    BeginHandlingDiscEvents();
                }
                else if (value == null)
                {
                    StopHandlingDiscEvents();
                }

                m_strDiscLabel = value;
                if (m_strDiscLabel != null)
                {
                    // The immediate lookup sets DiscPath for a disc that is already in a drive,
                    // without waiting for a watcher event.
                    LocateDisc();
                }
            }
        }

        //DiscPath Property
        public string DiscPath { get; private set; }

        // LocateDisc
        // 
        // Locates a CD with the given label and returns its path.
        public void LocateDisc()
        {
            if (DiscLabel == null)
            {
                return;
            }

            try
            {
                ManagementScope queryScope = new ManagementScope();

                ObjectQuery oq =
                    new ObjectQuery("SELECT DeviceID, VolumeName FROM Win32_LogicalDisk WHERE DriveType= 5");
                //5 uses CDROM

                //Execute the query

                ManagementObjectSearcher query =
                    new ManagementObjectSearcher(queryScope, oq);

                ManagementObjectCollection result = query.Get();

                // walk through CD drives looking for requested volume
                string path = null;
                // If several drives hold discs with the same label, the last one returned wins;
                // the label comparison is case-sensitive.
                foreach (ManagementObject mo in result)
                {
                    if (mo["VolumeName"] != null &&
                        mo["VolumeName"].ToString().CompareTo(DiscLabel) == 0)
                    {
                        DirectoryInfo info = new DirectoryInfo(mo["DeviceID"].ToString());
                        path = info.FullName;
                    }
                }

                // When no drive has the label, path stays null, so ejecting the disc clears
                // DiscPath and notifies; an unchanged path raises nothing.
                if (path != DiscPath)
                {
                    DiscPath = path;
                    NotifyPropertyChanged("DiscPath");
                }
            }
            catch (Exception)
            {
            }
        }

        //
        // Helper functions
        //

        private void
        OnDiscStatusChanged(object sender, EventArrivedEventArgs e)
        {
            //Force synch . may need to change
            LocateDisc();

            // DiscChanged is raised for every watcher event on the listed drives, even when
            // DiscPath did not change, and runs on the watcher's callback thread.
            NotifyDiscChanged();
        }

        //Public Event Implementations
        public event EventHandler<EventArgs> DiscChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyDiscChanged()
        {
            EventHandler<EventArgs> handler = DiscChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        private void NotifyPropertyChanged(String info)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs args =
                    new PropertyChangedEventArgs(info);
                handler(this, args);
            }
        }
    }

}
