using System.Windows.Forms;
 
namespace ObveLia
{
    /// <summary>
    /// Command codes sent over USB; the values are the byte the device expects, so they must not be
    /// renumbered. The underlying byte type caps codes at 255.
    /// </summary>
    public enum UsbCommand : byte
    {
        GetDeviceSerial   = 1,      /* Получить серийный номер устройства                            */
        GetMcuSerial      = 2,      /* Получить серийный номер MCU устройства                        */
        GetImageName      = 3,      /* Получить имя файла                                            */
        CheckData         = 4,      /* Получить статус проверки корректности данных в памяти устройства */
        ResetMcu          = 5,      /* Сброс микроконтроллера (software reset)                       */
        EraseDataLog      = 6,      /* Стереть данные регистратора                                   */
        EraseFlashPage    = 20,     /* Стереть страницу флеш памяти                                  */
        ReadFlash         = 30,     /* Прочитать данные байт из флеша начиная с адресса              */
        WriteFlash        = 40,     /* Записать блок данные байт данных во флеш начиная с адресса    */
        ReadFram          = 60,     /* Прочитать данные из памяти FRAM                               */
        WriteFram         = 70,     /* Записать данные в память FRAM                                 */
        EraseFram         = 75,     /* Стереть данные в памяти FRAM                                  */
        GetVersion        = 100,    /* Получить версию прошивки устройства                           */
        GetMode           = 101,    /* Получить режим функционирования микроконтроллера              */
        ReadLiveData      = 200,    /* Получить ДАННЫЕ с датчиков                                    */
        EnterUpdateMode   = 201,    /* Запрос перехода в режим обновления                            */
        /// <summary>
        /// 254 and 255 are device replies rather than requests, so they sit at the top of the byte
        /// range, apart from the request codes.
        /// </summary>
        ControllerActivated = 254,  /* Ответ контролера                                              */
        UnknownCommand    = 255,    /* Неизвестная команда                                           */
    }
 
    /// <summary>
    /// Typed as ushort rather than byte, so a mode value takes two bytes wherever it is carried as
    /// raw data.
    /// </summary>
    public enum UsbMode : ushort
    {
        /// <summary>
        /// Zero means no device, so an unset or default mode value reads as disconnected.
        /// </summary>
        NoDevice    = 0,
        UpdateMode  = 1,
        RunMode     = 2,
        CrcErrorMode= 3,
    }
 
    /// <summary>
    /// Report direction codes, one byte each.
    /// </summary>
    public enum UsbReport : byte
    {
        Input       = 1,
        Output      = 2,
    }
 
}   /* End of ObveLia */
