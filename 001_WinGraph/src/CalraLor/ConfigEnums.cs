namespace CalraLor
{
    /// <summary>
    /// Warning = ALARM_INSTRUCTIVE, alarm = ALARM_CRITICAL.
    /// </summary>
    public enum AlarmType
    {
        /// <summary>
        /// Don't perform action.
        /// </summary>
        Deactivated = 0,
        /// <summary>
        /// Go to a safe state, but continue normal operation.
        /// </summary>
        Instructive = 1,
        /// <summary>
        /// Go to a safe state and stop current action.
        /// </summary>
        Critical = 2
    }

    /// <summary>
    /// The robot type.
    /// </summary>
    public enum RobotType
    {
        /// <summary>
        /// None is 0, so an unset RobotType reads as None.
        /// </summary>
        None = 0,
        Lely = 1,
        Robot1 = 2,
        Robot2 = 3
    }

    /// <summary>
    /// Values are explicit and out of declaration order, so list position cannot stand in for them.
    /// </summary>
    public enum LanguageType
    {
        English = 24,
        Swedish = 37,
        Finnish = 36,

        Danish = 21,
        Norwegian = 31,
        German = 22,
        Latvian = 28,
        Russian = 35,
        Polish = 32,
        Lithuanian = 29,
        Dutch = 30,
        French = 26,
        Spanish = 25,
        Italian = 27,
        Portugese = 33,
        Turkish = 38,
        Romanian = 34,
        Czech = 20,
        Estonian = 23
    }

    /// <summary>
    /// Same languages as LanguageType under other numbers, so conversion must go by name: English
    /// is 0 here and 24 there.
    /// </summary>
    public enum DeprecatedLanguageType
    {
        English = 0,
        Swedish = 1,
        Finnish = 2,
        Danish = 7,
        Norwegian = 4,
        German = 3,
        Latvian = 8,
        Russian = 6,
        Polish = 5,
        Lithuanian = 9,
        Dutch = 10,
        French = 11,
        Spanish = 12,
        Italian = 13,
        Portugese = 14,
        Turkish = 15,
        Romanian = 16,
        Czech = 17,
        Estonian = 18
    }

    public enum BoolType
    {
        /// <summary>
        /// Off is 0, so a default BoolType is Off.
        /// </summary>
        On = 1,
        Off = 0
    }
}
