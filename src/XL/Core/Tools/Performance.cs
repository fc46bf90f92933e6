/*
 * Reads memory and processor figures from WMI and a performance counter. The memory queries sum a
 * property over every returned instance, in bytes, and return -1 if the query or parsing fails.
 * RAM and FreeRAM turn available memory into megabytes and keep 85 percent of it. The processor
 * counter is created once per instance, so each CPU_Utilization call is measured against that
 * instance's previous sample.
 */
using System;
using System.Diagnostics;

namespace XL.Core.Tools
{
    public class Performance
    {
        PerformanceCounter PerformanceCounter;
        public Performance()
        {
            PerformanceCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        }
        public long GetTotalPhysicalMemory()
        {
            long totalMemory = 0;
            try
            {
                using System.Management.ManagementClass mgrClass = new System.Management.ManagementClass("Win32_PhysicalMemory");
                using System.Management.ManagementObjectCollection objCol = mgrClass.GetInstances();
                foreach (System.Management.ManagementObject item in objCol)
                {
                    // Win32_PhysicalMemory returns one instance per memory module, so summing
                    // Capacity gives the installed total in bytes.
                    totalMemory += long.Parse(item.Properties["Capacity"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                totalMemory = -1;
                Console.WriteLine(ex.Message);
            }
            return totalMemory;
        }

        public int RAM()
        {
            long r = GetAvailablePhysicalMemory();
            // Integer division floors to whole megabytes, and a failed query's -1 becomes 0 here,
            // so RAM returns 0 in that case. Example: 8589934592 bytes is 8192 MB; 85 percent of
            // that is 6963.2, returned as 6963.
            double availableMegabytes = Math.Abs(r / 1024 / 1024);
            int allowRamNumber = Convert.ToInt32(availableMegabytes * 0.85);
            return allowRamNumber;
        }
        public long GetAvailablePhysicalMemory()
        {
            long availablebytes = 0;
            try
            {
                using System.Management.ManagementClass mos = new System.Management.ManagementClass("Win32_PerfFormattedData_PerfOS_Memory");
                using System.Management.ManagementObjectCollection moc = mos.GetInstances();
                foreach (System.Management.ManagementObject mo in moc)
                {
                    availablebytes += long.Parse(mo.Properties["AvailableBytes"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                availablebytes = -1;
                Console.WriteLine(ex.Message);
            }
            return availablebytes;
        }
        /// <summary>
        /// The first NextValue on a new counter returns 0, because a rate needs two samples.
        /// </summary>
        public float CPU_Utilization()
        {
            return PerformanceCounter.NextValue();
        }
        /// <summary>
        /// Same result as RAM, but static, so it needs no instance and creates no processor
        /// counter.
        /// </summary>
        public static int FreeRAM()
        {
            long availablebytes = 0;
            try
            {
                using System.Management.ManagementClass mos = new System.Management.ManagementClass("Win32_PerfFormattedData_PerfOS_Memory");
                using System.Management.ManagementObjectCollection moc = mos.GetInstances();
                foreach (System.Management.ManagementObject mo in moc)
                {
                    availablebytes += long.Parse(mo.Properties["AvailableBytes"].Value.ToString());
                }
            }
            catch (Exception ex)
            {
                availablebytes = -1;
                Console.WriteLine(ex.Message);
            }
            double availableMegabytes = Math.Abs(availablebytes / 1024 / 1024);
            int allowRamNumber = Convert.ToInt32(availableMegabytes * 0.85);
            return allowRamNumber;
        }
    }
}
