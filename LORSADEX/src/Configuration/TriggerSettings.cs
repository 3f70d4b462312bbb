/*
 * Holds the trigger section's settings: a port and a base path that GetServiceUrl joins into a
 * localhost http address, an on/off flag, and a hide delay. Each is read through GetValue with a
 * fallback and written through SetValue. WcfPort and the hide delay are parsed on read, and only
 * the port has no error fallback.
 */
using SolriTro.Configuration;
using System;

namespace LORSADEX.Configuration
{
    public class TriggerSettings : ConfigBaseSection
    {
        public int WcfPort
        {
            get
            {
                return int.Parse(GetValue("WcfPort", "80"));
            }
            set
            {
                SetValue("WcfPort", value.ToString());
            }
        }

        

        public string WcfBaseAddress
        {
            get
            {
                string value = GetValue("WcfBaseAddress", "trigger/");
                // Appends a trailing slash on read, so "trigger" and "trigger/" both yield
                // "trigger/"; the stored text is left as written.
                if(!value.EndsWith("/"))
                {
                    value += "/";
                }
                return value;

            }
            set
            {
                SetValue("WcfBaseAddress", value);
            }

        }

        public string GetServiceUrl()
        {
            return "http://localhost:" + WcfPort + "/" + WcfBaseAddress;
        }

        public bool IsActive
        {
            get
            {
                try
                {
                    return bool.Parse(GetValue("IsActive", "True"));
                }
                catch
                {
                    return true;
                }
            }
            set
            {
                SetValue("IsActive", value.ToString());
            }
        }

        public TimeSpan TriggerLayerHideDelay
        {
            get
            {
                TimeSpan ret;
                try
                {
                    // 500 ms, serialized as "00:00:00.5000000"; malformed text falls back to the
                    // same value.
                    ret = TimeSpan.Parse(GetValue("TriggerLayerHideDelay", new TimeSpan(0, 0, 0, 0, 500).ToString()));
                }
                catch
                {
                    ret = new TimeSpan(0, 0, 0, 0, 500);
                }
                return ret;
            }
            set
            {
                SetValue("TriggerLayerHideDelay", value.ToString());
            }
        }


        public override string SectionName
        {
            get 
            {
                return typeof(TriggerSettings).Name;
            }
        }
    }
}
