using Jaldevan.Bastion.Com;
using Jaldevan.Bastion.Interfaces.AttributesSources;
using Jaldevan.Bastion.Interfaces.DBObjects;
using Microsoft.Win32;
using OPCUASrvDriver.Configuration;
using OPCUASrvDriver.UI;
using OPCUASrvDriver.UI.ViewModel;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using TelnoLio.Addons.NDebug.Common;
using TelnoLio.Bastion.IKDv2.Sources;
using TelnoLio.Bastion.IKDv2.Common;

namespace OPCUASrvDriver
{

    /// <summary>
    /// COM-visible class through which the platform calls into the driver. The fixed GUID is the
    /// COM class identity it is registered under.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)] //для вызова интерфейсов ИБ из кода драйвера, НЕОБХОДИМО создать класс для вызова фукционала ИБ
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IOPCNet))]
    [Guid("0E9D0559-9751-4ABC-85E8-390FF86D6E0B")]
    public class OPCNet : IBNetDriver, IOPCNet
    {
        #region Свойства

        /// <summary>
        /// Виртуальное устройство
        /// </summary>
        public IBCustomDeviceClass OwnerClass { get; private set; }
        #endregion

        #region IOPCNet Members
        /// <summary>
        /// Заполняем информацию о сетевом драйвере
        /// </summary>
        /// <param name="aPort"></param>
        /// <param name="aSocket"></param>
        /// <param name="aOwnerClass"></param>
        public void CreateInit(int aPort, int aSocket, object aOwnerClass)
        {
            // Stores what the platform passes in. OwnerClass is null when aOwnerClass is not an
            // OPCDeviceClass, and GUI_Configuration needs it to be non-null.
            Port = aPort;
            Socket = aSocket;
            OwnerClass = aOwnerClass as OPCDeviceClass;
        }

        public int Port { get; private set; }

        public int Socket { get; private set; }
        /// <summary>
        /// Вызывается при нажатии кнопки Конфигурирование
        /// </summary>
        /// <param name="aDevice"></param>
        /// <param name="aDevType"></param>
        /// <returns></returns>
        public bool ControlDevice(int aDevice, int aDevType, int aActionCode, string aUserName, TControlSource aAsource, string AParamValue)
        {
            try
            {
                // The dialog runs on its own thread, so this call returns at once. The result is
                // true as soon as the thread has started, not when configuration ends.
                var t = new Thread(() =>
                {
                    GUI_Configuration();
                });
                // Windows Forms dialogs need a single-threaded apartment, and the apartment state
                // must be set before Start.
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
            }
            catch (Exception ex)
            {
                // Only failures to create or start the thread land here. Errors inside the dialog
                // are handled in GUI_Configuration.
                MessageBox.Show(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Заполняем информацию о копоненте
        /// </summary>
        public void DestroyDone()
        {

        }

        /// <summary>
        /// ИБ передает информацию о лиметах
        /// </summary>
        public void ReceiveLimit(int AModuleCID, int aCount)
        {

        }

        /// <summary>
        /// ИБ вызывает при отключении или включении лицензии
        /// </summary>
        public void UpdateLicenseObject(int AObjectID, bool aFlag)
        {
        }
        #endregion

        #region GUI драйвера
        /// <summary>
        /// Окно конфигурирования драйвера
        ///
        /// Окно не рекомендуется использовать с B2 в режиме отладки (F5). Для ускорения проведения отладки необходимо
        /// использовать Функцию Attach to Process из меню Debug, выбрав в появившемся перечне процесс B2_Debug.exe, после
        /// чего при повторном запуске B2_Debug.exe отладчик Visl Studio сможет отлаживать кто в этом случае закроют базу 
        /// данных. Закрытие базы данных необходимо аля исключения ошибок при работе окна модальной настройки.
        ///
        /// </summary>
        private void GUI_Configuration()
        {
            // A named mutex keyed on the ProgID allows only one configuration dialog at a time,
            // across processes as well. A repeated click finds it already owned and returns
            // without doing anything.
            var m = new Mutex(true, Consts.OPCProgID, out var isFirst);
            
            if (!isFirst)
            {
                m.Close();
                return;
            }

            try
            {
                var core = OwnerClass.Core as IBCore3;

                // -1 means no lock was taken. The finally block below unlocks only when
                // LockDevices has set another value.
                var lockResult = -1;
                var lockMessage = string.Empty;

                try
                {
                    // Checked before locking, so nothing gets locked while the database is
                    // offline. This return still passes through both finally blocks.
                    if (!(OwnerClass.Core as IBCore).DBManager.IsDBConnected)
                    {
                        MessageBox.Show(
                            "Эта функция недоступна при отсутствии связи с базой данных.",
                            "Внимание",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    // The lock is held for as long as the modal dialog stays open and is released
                    // in the inner finally block.
                    var res = core.LockManager.LockDevices(Consts.DriverID, ref lockResult, ref lockMessage);

                    if (!res)
                    {
                        MessageBox.Show(
                            lockMessage,
                            "Внимание",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                    if (res)
                    {
                        var configurerForm = new ConfigurerForm(new SettingsViewModel(new ConfigurationOpcUa(OPCHelper.GetThisDriverDevice(core)), (OwnerClass.Core as IBCore)));
                        // The dialog has no owner window on this separate thread. TopMost keeps it
                        // above other windows.
                        configurerForm.TopMost = true;
                        configurerForm.ShowDialog();                        
                        configurerForm.Dispose();
                    }
                }
                finally
                {
                    if (lockResult != -1)
                    {
                        core.LockManager.Unlock(lockResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error is shown and logged here, including errors from locking or from
                // building the view model. The mutex is still closed afterwards.
                MessageBox.Show(ex.Message, "Произошла ошибка в работе конфигуратора");
                NDebugCommon.LogEvent(LogEventType.Error, Consts.DriverCirillicName,
                   $@"Произошла ошибка в работе конфигуратора: {ex}");
            }
            finally
            {
                // Closed on every exit path, including the early returns above, so a later click
                // can open the dialog again.
                m.Close();
            }

        }
        #endregion

}

    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IOPCInfo))]
    [Guid("D662FCA9-ED9F-4DD5-9978-3282D3C98943")]
    public class OPCInfo : IBDriverInfo2, IOPCInfo
    {
        #region Регистрация/отмена регистрации
        /// <summary>
        /// Регистрация класса COM для работы с ИБ
        /// </summary>
        /// <param name="t"></param>
        [ComRegisterFunction]
        public static void Reg(Type t)
        {
            // Marks the OPCInfo CLSID as implementing the category whose ID is the GUID of
            // IBCustomDeviceClass. The key created is
            // CLSID\{D662FCA9-ED9F-4DD5-9978-3282D3C98943}\Implemented Categories\{category GUID}.
            Guid catID = typeof(IBCustomDeviceClass).GUID;
            Guid OPCInfoGuid = typeof(OPCInfo).GUID;
            Registry.ClassesRoot.CreateSubKey(@"CLSID\" + OPCInfoGuid.ToString("B") + @"\Implemented Categories\" + catID.ToString("B"))?.Close();
        }

        /// <summary>
        /// Отмена регистрации класса COM для работы с ИБ
        /// </summary>
        /// <param name="t"></param>
        [ComUnregisterFunction]
        public static void Unreg(Type t)
        {
            try
            {
                // Removes the whole Implemented Categories key for the type being unregistered.
                // Errors such as a missing key are ignored, so unregistration itself does not
                // fail.
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + t.GUID.ToString("B") + @"\Implemented Categories");
            }
            catch
            { }
        }
        #endregion

        #region Методы и свойства IOPCInfo
        /// <summary>
        /// GUID/идентификатор класса
        /// </summary>
        public Guid DriverClassCLSID
        {
            // This is the device class CLSID, not the GUID of OPCInfo itself.
            get { return Consts.GuidCustomDeviceClass; }
        }

        /// <summary>
        /// DriverID/идентификатор в БД
        /// </summary>
        public int DRIVERID
        {
            get { return Consts.DriverID; }
        }

        /// <summary>
        /// Версия драйвера
        /// </summary>
        /// <returns></returns>
        public string Version()
        {
            return Consts.DriverVersion;
        }

        /// <summary>
        /// Скрипт для обновления версии драйвера
        /// </summary>
        /// <param name="aVersion"></param>
        /// <returns></returns>
        public object GetScriptForVersion(string aVersion)
        {
            return string.Empty;
        }

        /// <summary>
        /// Метод возвращает историю версий. Если изменения в драйвере не вносились, возвращается пустая строка
        /// Формат строки
        ///                                              
        /// <DriverVersions>
        /// <Driver id=’id драйвера’>
        /// <Version num=’номер текущей версии драйвера’>
        /// <Change>внесенные изменения 1 (для сортировкии использовать атрибут ver=номер версии отдельного изменения вида x.y.z</Change>
        /// <Change>внесенные изменения 2<\Change>
        /// <\Version>
        /// <\Driver>
        /// <\DriverVersions>
        /// </summary>
        /// <param name="aCurrentVersions"></param>
        /// <returns></returns>
        public object GetVersionsHistory(string aCurrentVersions)
        {
            // An empty string means no changes to report, as described above.
            return string.Empty;
        }
        #endregion
    }
}
