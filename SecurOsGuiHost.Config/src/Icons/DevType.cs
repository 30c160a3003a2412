namespace SecurOsGuiHost.Config.Icons
{ 
    /// <summary>
    /// Базові типи пристроїв/сутностей
    /// </summary>
    public enum DevType
    {
        /// <summary>
        /// Several names share one value (System, User and Driver are all 0; AlarmInput and
        /// AlarmZone are 6; Plan and Map are 11; Part and Perimeter are 13), so converting such a
        /// value back to a name or a string may yield any alias, and a switch cannot list two
        /// aliases as separate cases.
        /// </summary>
        MapSet = -3,
        Net = -1,
        ControlArea = -2,
        System = 0,         // SS_STATION
        User = 0,           // SS_USERS
        Driver = 0,         // SS_DEVDRV
        Camera = 1,         // SS_CAM
        MotionCamera = 2,   // SS_MCAM
        Door = 3,           // SS_DOOR
        Gate = 4,           // SS_ALLDOOR
        ControlUnit = 5,    // SS_ALM_CU
        AlarmInput = 6,     // SS_ALM_IN  // AlarmZone
        AlarmZone = 6,
        DetMet = 7,         // SS_DET_MET
        FireLoop = 8,       // SS_DET_U
        Key = 9,            // SS_KEY
        Out = 10,           // SS_ALM_OUT
        Plan = 11,          // SS_PLAN     // Map
        Map = 11,
        Zone = 12,          // SS_C_ZON    //ControlZone
        Part = 13,          // SS_A_PART   //Perimeter
        Perimeter = 13,
        AdrSmoke = 14,      // SS_D_A_SMOKE
        AdrHeat = 15,       // SS_D_A_HEAT
        AdrFireKey = 16,    // SS_D_A_CALL
        AdrSubZone = 17,    // SS_D_A_SUBZN
        FireGroup = 18,     // SS_DET_GROUP
        Reader = 19,        // SS_ALM_RD
        Keyboard = 20,      // SS_ALM_KEY
        AllTimeAlarmZone = 21, // SS_D_A_IN
        Turnstation = 22,   // SS_TURNSTATION
        MonitorModule = 23, // SS_SM_M
        ControlModule = 24, // SS_SM_O
        Gateway = 25,       // SS_ALM_GATE
        Server = 26,        // SS_ALM_SERVER
        PartsGroup = 27,    // SS_A_PShlz
        ElsysMBNet = 28,    // SS_EL_SYS_Net0
        Oper = 29,          // SS_OPERATOR
        PanelUser = 30,     // SS_PANEL_USER
        LocalPart = 31,     // SS_LPART
        AddressDevice = 32, // SS_DET_DEV
        RROP = 33,          // SS_RROP
        GlobalPart = 34,    // SS_GPART
        BRoute = 35,        // SS_BFROUTE
        BCheckpoint = 36,   // SS_RPOINT
        Virtual1 = 37,      // SS_VIRTUAL1
        Virtual2 = 38,      // SS_VIRTUAL2
        Virtual3 = 39,      // SS_VIRTUAL3
        ElsysMBESubNet = 40,// SS_ESYS3_SubNet
        ElsysMBEDevice = 41,// SS_ESYS3_DEVICE
        ComPort = 42,       // SS_COMPORT
        Group = 43,         // SS_UGROUP
        CUEsa = 44,         // SS_CU_ESA
        CUMesa = 45,        // SS_CU_MESA
        Script = 46,        // SS_SCRIPT
        OPSGroup = 47,      // SS_OPS_GROUP
        Lamp = 48,          // SS_ALM_LAMP
    }
}
