/*
 * Loads the Setting elements of PlayerLoginSetting.xml from the application base directory once,
 * in the static constructor. They are exposed through GetConfig and typed static properties for
 * two Uni server sets, the Hik server and the download path. The static constructor runs before
 * the first access to any member, so reading any property triggers the load. A missing file,
 * malformed XML or a non-numeric port makes that constructor throw, and every later access to the
 * type raises TypeInitializationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace LanraBex.GG.PlayerControl
{
    public class ConfigProvider
    {
        private static List<XElement> settings = new List<XElement>();

        static ConfigProvider()
        {
            var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"PlayerLoginSetting.xml");
            XElement xElements = XElement.Load(filePath);
            // Descendants matches Setting elements at any depth, not only direct children of the
            // root; the Select returns each element unchanged.
            var selectElemnt = xElements.Descendants("Setting").Select(target => target);
            settings = selectElemnt.ToList();
            // ToList never returns null; with no Setting elements, the properties keep their
            // defaults: null strings, ports 0, and stream codes "1" and "2".
            if(settings!=null && settings.Count>0)
            {
                UniRemoteServerIP = GetConfig("UniViewIP");
                // A missing UniViewPort makes GetConfig return an empty string, and int.Parse then
                // throws, aborting the static constructor; HikVisionPort behaves the same way.
                UniRemoteServerPort = int.Parse(GetConfig("UniViewPort"));
                UniRemoteServerLoginName = GetConfig("UniViewUser");
                UniRemoteServerPassword = GetConfig("UniViewPsw");
                UniRemoteServerIP1 = GetConfig("UniViewIP1");
                UniRemoteServerLoginName1 = GetConfig("UniViewUser1");
                UniRemoteServerPassword1 = GetConfig("UniViewPsw1");
                HikRemoteServerIP = GetConfig("HikVisionIP");
                HikRemoteServerPort = int.Parse(GetConfig("HikVisionPort"));
                HikRemoteServerLoginName = GetConfig("HikVisionUser");
                HikRemoteServerPassword = GetConfig("HikVisionPsw");
                RewindVideoPath = GetConfig("DownloadPath");

                // The stream codes change only when the setting is present and non-empty, while
                // the other properties take even an empty value.
                var unicodeMain = GetConfig("UniCodeStreamMain");
                if (!string.IsNullOrEmpty(unicodeMain))
                {
                    UniCodeStreamMain = unicodeMain;
                }
                var unicodeSub = GetConfig("UniCodeStreamSub");
                if (!string.IsNullOrEmpty(unicodeSub))
                {
                    UniCodeStreamSub = unicodeSub;
                }
            }
        }

        /// <summary>
        /// κ 20180821 根据配置节点key获取配置对应的value
        /// </summary>
        /// <param name="key">配置节点Key</param>
        /// <returns>返回配置的值</returns>
        public static string GetConfig(string key)
        {
            string ret = "";
            if (settings != null && settings.Count > 0)
            {
                // The first Setting whose key matches exactly, case-sensitively, wins. An unknown
                // key returns an empty string, never null, and a Setting lacking a key or value
                // attribute throws NullReferenceException.
                var element = settings.FirstOrDefault(o => o.Attribute("key").Value == key);
                if (element != null) ret = element.Attribute("value").Value;
            }
            return ret;
        }

        /// <summary>
        /// κ 用于UNI码流过滤的 
        /// </summary>
        public static string UniCodeStreamMain { get; private set; } = "1";
        /// <summary>
        /// κ 用于UNI码流过滤的 
        /// </summary>
        public static string UniCodeStreamSub { get; private set; } = "2";

        public static string UniRemoteServerIP { get; set; } 
        public static int UniRemoteServerPort { get; set; } 
        public static string UniRemoteServerLoginName { get; set; }
        public static string UniRemoteServerPassword { get; set; }
        public static string UniRemoteServerIP1 { get; set; }
        public static string UniRemoteServerLoginName1 { get; set; }
        public static string UniRemoteServerPassword1 { get; set; }
        public static string HikRemoteServerIP { get; set; } 
        public static int HikRemoteServerPort { get; set; } 
        public static string HikRemoteServerLoginName { get; set; }
        public static string HikRemoteServerPassword { get; set; }
        public static string RewindVideoPath { get; set; }
    }
}
