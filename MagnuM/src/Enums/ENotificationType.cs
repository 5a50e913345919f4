namespace MagnuM.Enums
{
    /// <summary>
    /// <para>Тип уведомления:</para>
    /// <para>SMS</para>
    /// <para>голосовой звонок.</para>
    /// </summary>
    public enum ENotificationType
    {
        /// <summary>
        /// Voice is 0, so a default value means a voice call.
        /// </summary>
        Voice = 0,
        SMS = 1,
    }
}
