namespace MagnuM.Enums
{
    /// <summary>
    /// Only Empty has an explicit value; every other member is numbered by position.
    /// OpenCentralLock is 1, StartEngine is 23 and SaveVoiceNotificationPhone3 is 42. Inserting or
    /// reordering members shifts every value after that point. The numbered slots for the service,
    /// SMS and voice phones are adjacent members. A slot n can be reached as slot 1 plus (n - 1)
    /// only while they stay together and in order.
    /// </summary>
    public enum ECarExecuteCommand
    {
        /// <summary>
        /// Пустая команда (серверная заглушка)
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Открыть ЦЗ
        /// </summary>
        OpenCentralLock,
        /// <summary>
        /// Закрыть ЦЗ
        /// </summary>
        CloseCentralLock,
        /// <summary>
        /// Включить StarLine AHJ
        /// </summary>
        AHJOn,
        /// <summary>
        /// Выключить StarLine AHJ
        /// </summary>
        AHJOff,
        /// <summary>
        /// Блокировать работу двигателя
        /// </summary>
        BlockEngine,
        /// <summary>
        /// Снять блокировку работы двигателя
        /// </summary>
        UnblockEngine,
        /// <summary>
        /// Включить охранную сигнализации
        /// </summary>
        AlarmOn,
        /// <summary>
        /// Выключить охранную сигнализации
        /// </summary>
        AlarmOff,
        /// <summary>
        /// Включить комфортную регулировку продолжительности включения зажигания
        /// </summary>
        ComfortOn,
        /// <summary>
        /// Включить сервисный режим
        /// </summary>
        ServiceModeOn,
        /// <summary>
        /// Выключить сервисный режим
        /// </summary>
        ServiceModeOff,
        /// <summary>
        /// Включить режим поиска машины
        /// </summary>
        SearchOn,
        /// <summary>
        /// Выключить режим поиска машины
        /// </summary>
        SearchOff,
        /// <summary>
        /// Открыть багажник
        /// </summary>
        OpenTrunk,
        /// <summary>
        /// Включить предпусковой подогреватель двигателя
        /// </summary>
        EnginePreheatingOn,
        /// <summary>
        /// Выключить предпусковой подогреватель двигателя
        /// </summary>
        EnginePreheatingOff,
        /// <summary>
        /// Включить канал дополнительного оборудования 1
        /// </summary>
        AdditionalChannel_1_On,
        /// <summary>
        /// Выключить канал дополнительного оборудования 1 
        /// </summary>
        AdditionalChannel_1_Off,
        /// <summary>
        /// Включить канал дополнительного оборудования 2
        /// </summary>
        AdditionalChannel_2_On,
        /// <summary>
        /// Выключить канал дополнительного оборудования 2 
        /// </summary>
        AdditionalChannel_2_Off,
        /// <summary>
        /// Включить канал дополнительного оборудования 3 
        /// </summary>
        AdditionalChannel_3_On,
        /// <summary>
        /// Выключить канал дополнительного оборудования 3 
        /// </summary>
        AdditionalChannel_3_Off,
        /// <summary>
        /// Запуск двигателя
        /// </summary>
        StartEngine,
        /// <summary>
        /// Отменить запуск двигателя
        /// </summary>
        CancelStartEngine,
        /// <summary>
        /// Остановка двигателя
        /// </summary>
        StopEngine,
        /// <summary>
        /// Принудительное включение охранной сигнализации
        /// </summary>
        Force,
        /// <summary>
        /// Отмена принудительного включения охранной сигнализации
        /// </summary>
        Unforce,
        /// <summary>
        /// Отмена переохранетия зоны
        /// </summary>
        CancelReforce,
        /// <summary>
        /// Запрос координат местоположения машины по СМС
        /// </summary>
        RequestCoordinatesFromSMS,
        /// <summary>
        /// Запрос координат местоположения машины через базовую станцию
        /// </summary>
        RequestCoordinatesFromMMS,
        /// <summary>
        /// Запрос координат местоположения машины через спутники GPS
        /// </summary>
        RequestCoordinatesFromGPS,
        /// <summary>
        /// Записать телефон в транспортное средство (ТС)
        /// </summary>
        SaveCarPhone,
        /// <summary>
        /// Записать телефон сервисного центра номер 1 (1...3) в ТС
        /// </summary>
        SaveServicesPhone1,
        /// <summary>
        /// Записать телефон сервисного центра номер 2 (1...3) в ТС
        /// </summary>
        SaveServicesPhone2,
        /// <summary>
        /// Записать телефон сервисного центра номер 3 (1...3) в ТС
        /// </summary>
        SaveServicesPhone3,
        /// <summary>
        /// Записать телефон GSM мониторинга в ТС
        /// </summary>
        SaveGSMMonitoringPhone,
        /// <summary>
        /// Записать телефон для получения SMS-уведомлений номер 1 (1...3) в ТС
        /// </summary>
        SaveSMSNotificationPhone1,
        /// <summary>
        /// Записать телефон для получения SMS-уведомлений номер 2 (1...3) в ТС
        /// </summary>
        SaveSMSNotificationPhone2,
        /// <summary>
        /// Записать телефон для получения SMS-уведомлений номер 3 (1...3) в ТС
        /// </summary>
        SaveSMSNotificationPhone3,
        /// <summary>
        /// Записать телефон для получения голосовых сообщений о тревогах номер 1 (1...3) в ТС
        /// </summary>
        SaveVoiceNotificationPhone1,
        /// <summary>
        /// Записать телефон для получения голосовых сообщений о тревогах номер 2 (1...3) в ТС
        /// </summary>
        SaveVoiceNotificationPhone2,
        /// <summary>
        /// Записать телефон для получения голосовых сообщений о тревогах номер 3 (1...3) в ТС
        /// </summary>
        SaveVoiceNotificationPhone3,
    }
}
