/*
 * Records whether any application setting changed by handling the settings SettingChanging event.
 * It also gates backup, restore and backup counting on a fixed database-user check. StartObserver
 * subscribes once and clears the change flag, the handler raises the flag for changes that are not
 * excluded, and Backup reads that flag; StopObserver removes the subscription. ReadAllSettings
 * returns the per-user configuration file contents compressed to a Base64 string.
 */
using System;
using System.Linq;
using ZalneVia;
using ZalneVia.DB;

using System.IO;
using System.Configuration;
using System.Text;

namespace Fenvonix.Modules
{
    public class SettingsBackupManager
    {
        /// <summary>
        /// Set by Default_SettingChanging and cleared by each StartObserver call.
        /// </summary>
        private bool m_bPropertyChanged = false;
        /// <summary>
        /// Prevents subscribing the handler twice, which would run it twice per change.
        /// </summary>
        private bool m_bStartingObserve = false;

        public SettingsBackupManager(Database _db)
        {
        }

        /// <summary>
        /// Setting 값 변경 이벤트를 등록하는 메서드
        /// </summary>
        public void StartObserver()
        {
            // The flag is cleared even when the skip check or the already-observing check returns
            // early.
            m_bPropertyChanged = false;

            if (IsSkipConditions())
            {
                return;
            }

            if (m_bStartingObserve)
            {
                return;
            }

            Fenvonix.Properties.Settings.Default.SettingChanging += Default_SettingChanging;
            m_bStartingObserve = true;
        }

        public void StopObserver()
        {
            if (m_bStartingObserve == false)
            {
                return;
            }

            Fenvonix.Properties.Settings.Default.SettingChanging -= Default_SettingChanging;
            m_bStartingObserve = false;
        }

        /// <summary>
        ///  백업 작업
        /// </summary>
        public void Backup()
        {
            StringBuilder applyMsgList = new StringBuilder();
            // With no recorded change, the method stops when BackupCount reports a positive count.
            if (m_bPropertyChanged == false)
            {
                //변경사항 없음
                int ilockcount = BackupCount();
                //할일 없음
                if (ilockcount > 0)
                {
                    return;
                }
            }

            if (IsSkipConditions())
            {
                return;
            }
        }

        /// <summary>
        /// 복구 작업
        /// </summary>
        /// <returns>성공:true,실패:false</returns>
        public bool Restore(bool _bSilent)
        {
            bool result = false;
            if (IsSkipConditions())
            {
                return result;
            }
            return true;
        }

        public int BackupCount()
        {
            int result = 0;
            if (IsSkipConditions())
            {
                return result;
            }

            return 0;
        }
        
        private string ReadAllSettings()
        {
            // The per-user roaming-and-local level gives the path of the user's local user.config
            // file; File.ReadAllText throws if that file does not exist.
            var configFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            var content = File.ReadAllText(configFile);

            if (content == string.Empty)
            {
                return string.Empty;
            }
            else
            {
                return CompressUtil.ZipToBase64String(content);
            }
        }

        /// <summary>
        /// 변경 전에 어떤 변경인지 확인 후 내부 값 변경
        /// </summary>
        private void Default_SettingChanging(object sender, SettingChangingEventArgs e)
        {
            string oldvalue;
            try
            {
                // Indexing an unknown setting name throws, and in that case the new value is
                // compared against an empty string.
                oldvalue = Fenvonix.Properties.Settings.Default[e.SettingName].ToString();
            }
            catch
            {
                oldvalue = string.Empty;
            }
            // Values are compared by their string forms, so assigning a value equal to the current
            // one leaves the flag unchanged.
            if (e.NewValue.ToString() == oldvalue)
            {
                return;
            }

            // 기본 설정값 변경 체크 Skip
            if (new[] { "LastRunDate", "UpgradeRequired", "AppIntroSkip", "QuickMenuSkip" }.Contains(e.SettingName))
            {
                return;
            }

            // Prefix matches also cover longer names, for example Login10 or
            // ImportExcelPath_Order.
            if (e.SettingName.StartsWith("ImportExcelPath_") == true ||
                e.SettingName.StartsWith("Login1") ||
                e.SettingName.StartsWith("Login2"))
            {
                return;
            }

            m_bPropertyChanged = true;
        }

        /// <summary>
        /// 실행 시, 중단되는 조건의 메서드
        /// </summary>
        private bool IsSkipConditions()
        {
            // True when the current database user equals a fixed account name. StartObserver,
            // Backup, Restore and BackupCount all return early in that case.
            if (GVar.Db.DbUser == "mj")
            {
                return true;
            }

            return false;
        }
    }
}
