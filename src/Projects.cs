/*
 * Holds the fixed lighting profile table for seven projects and one shared current project, all in
 * public static fields. The static constructor builds both before any member of Projects is first
 * read. Each ProjectClass carries a Catalog, a Name, a StaticLEDmount value and an array of
 * LightingEffectClass entries. Each entry carries an MCUeffectMode code, a speed window and, in
 * most projects, flags that say which settings the effect accepts. Nothing here validates or looks
 * up entries, so each entry's values must already be consistent as written.
 */
namespace VelocityX;

//Static class to be used as temporary storage for the application
public static class Projects
{
    /// <summary>
    /// Starts as a fresh, empty ProjectClass rather than one of the projectArray entries, so a
    /// reference comparison against the table does not match until something assigns an entry to
    /// it. Being public, static and writable, it is one value shared by every reader in the
    /// process. A reassignment from anywhere replaces it for all of them, and there is no locking
    /// around it.
    /// </summary>
    public static ProjectClass CurProject;

    /// <summary>
    /// Can be reassigned, and its elements replaced, by any caller, because both the field and the
    /// array are public and writable. In every entry below, Speed_min is at most Speed_default,
    /// Speed_default is at most Speed_max, and all three lie in 0 to 255. Keep that ordering when
    /// editing values, since it holds across the whole table as written.
    /// </summary>
    public static ProjectClass[] projectArray;

    /// <summary>
    /// The language runs this once, before the first access to any static member of Projects. Both
    /// fields are therefore populated before any caller can read them. If an initializer below
    /// threw, the type would fail to initialize and every later use of Projects would throw as
    /// well.
    /// </summary>
    static Projects()
    {
        // Gets a blank instance so that reading CurProject before any selection returns an object
        // rather than null. Its fields hold only whatever ProjectClass gives a new object by
        // default.
        CurProject = new ProjectClass();
        // The explicit length 7 must match the count of initializer elements exactly, or the code
        // does not compile. Adding or removing a project therefore means changing this number too.
        // The order is 4090, 4070, the ACC entry, 4060, 5090, 5070, 5060. Array position is the
        // only index this table provides, so inserting a project shifts every later position.
        projectArray = new ProjectClass[7]
        {
            new ProjectClass
            {
                // In each of the four tables that set DefaultEffect, its number equals the
                // MCUeffectMode of one of that table's own entries. Here, 4 matches Wave. For the
                // 4070, ACC and 4060 projects, 9 matches Neon. The three later projects leave
                // DefaultEffect unset and mark a default with IsDefault on individual entries
                // instead. Code that reads the default must therefore handle both forms.
                Catalog= "GPU",
                Name = "4090",
                StaticLEDmount= 3,
                LightingEffects = new LightingEffectClass[]
                {
                    new LightingEffectClass
                    {
                        // The five effects use consecutive mode codes 2 through 6. None sets
                        // ColorPickerEnable, BrightnessEnable, SpeedEnable, DirectionEnable,
                        // QuantityEnable, Target or IsDefault, so those keep the values
                        // LightingEffectClass gives by default. Speed windows are narrow for some
                        // effects. Breath allows only 230 to 255, which is 26 values, with a
                        // default of 250. Static has min and default both 0 under a max of 255,
                        // the same pattern used by every Static entry in the table.
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 230,
                        Speed_default = 250
                    },
                    new LightingEffectClass
                    {
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 77,
                        Speed_default = 255
                    },
                    new LightingEffectClass
                    {
                        Name = "Wave",
                        MCUeffectMode = 4,
                        Speed_max = 255,
                        Speed_min = 64,
                        Speed_default = 240
                    },
                    new LightingEffectClass
                    {
                        Name = "Flash",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 178,
                        Speed_default = 230
                    },
                    new LightingEffectClass
                    {
                        Name = "Static",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0
                    }                   
                },
                DefaultEffect = 4
            },
            new ProjectClass
            {
                Catalog= "GPU",
                Name = "4070",
                StaticLEDmount= 13,
                LightingEffects = new LightingEffectClass[]
                {
                    new LightingEffectClass
                    {
                        // Nine effects with consecutive mode codes 2 through 10, and again no
                        // flags are set. Several defaults sit at the middle of their window. For
                        // Wave, the window is 102 to 230 and (102 + 230) / 2 = 166, its default.
                        // For Neon, (12 + 250) / 2 = 131. For Burst, (0 + 230) / 2 = 115. Rainbow
                        // does not follow this: its default of 193 is well above the midpoint 135
                        // of 20 to 250. So the default cannot be derived from the bounds and must
                        // be edited directly.
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 204,
                        Speed_default = 255
                    },
                    new LightingEffectClass
                    {
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 127,
                        Speed_default = 240
                    },
                    new LightingEffectClass
                    {
                        Name = "Wave",
                        MCUeffectMode = 4,
                        Speed_max = 230,
                        Speed_min = 102,
                        Speed_default = 166
                    },
                    new LightingEffectClass
                    {
                        Name = "Flash",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 128
                    },
                    new LightingEffectClass
                    {
                        Name = "Static",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0
                    },
                    new LightingEffectClass
                    {
                        Name = "Rainbow",
                        MCUeffectMode = 7,
                        Speed_max = 250,
                        Speed_min = 20,
                        Speed_default = 193
                    },
                    new LightingEffectClass
                    {
                        Name = "Burst",
                        MCUeffectMode = 8,
                        Speed_max = 230,
                        Speed_min = 0,
                        Speed_default = 115
                    },
                    new LightingEffectClass
                    {
                        Name = "Neon",
                        MCUeffectMode = 9,
                        Speed_max = 250,
                        Speed_min = 12,
                        Speed_default = 131
                    },
                    new LightingEffectClass
                    {
                        Name = "Pulse",
                        MCUeffectMode = 10,
                        Speed_max = 230,
                        Speed_min = 25,
                        Speed_default = 128
                    }
                },
                DefaultEffect = 9
            },
            new ProjectClass
            {
                Catalog= "ACC",
                Name = "41434300",
                StaticLEDmount= 8,
                LightingEffects = new LightingEffectClass[]
                {
                    new LightingEffectClass
                    {
                        // The first table where every entry sets four flags: ColorPickerEnable,
                        // BrightnessEnable, SpeedEnable and DirectionEnable. Color picker and
                        // brightness are both on only for Spotlight and Burst. Direction is on for
                        // Comet, Wave, Burst and Neon. Static enables only the color picker.
                        // Temperature has all four flags off and a 0 default. Its mode code 136 is
                        // the only value above 10 in the table. Breath and Cycle repeat the 4070
                        // windows, 204 to 255 and 127 to 240.
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 204,
                        Speed_default = 255,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false
                    },
                    new LightingEffectClass
                    {
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 127,
                        Speed_default = 240,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = false
                    },
                    new LightingEffectClass
                    {
                        Name = "Spotlight",
                        MCUeffectMode = 4,
                        Speed_max = 231,
                        Speed_min = 0,
                        Speed_default = 102,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = false
                    },
                    new LightingEffectClass
                    {
                        Name = "Comet",
                        MCUeffectMode = 5,
                        Speed_max = 207,
                        Speed_min = 0,
                        Speed_default = 128,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = true
                    },
                    new LightingEffectClass
                    {
                        Name = "Static",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false
                    },
                    new LightingEffectClass
                    {
                        Name = "Wave",
                        MCUeffectMode = 7,
                        Speed_max = 246,
                        Speed_min = 0,
                        Speed_default = 128,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true
                    },
                    new LightingEffectClass
                    {
                        Name = "Burst",
                        MCUeffectMode = 8,
                        Speed_max = 246,
                        Speed_min = 0,
                        Speed_default = 178,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true
                    },
                    new LightingEffectClass
                    {
                        Name = "Neon",
                        MCUeffectMode = 9,
                        Speed_max = 250,
                        Speed_min = 12,
                        Speed_default = 131,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true
                    },
                    new LightingEffectClass
                    {
                        Name = "Temperature",
                        MCUeffectMode = 136,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false
                    }
                },
                DefaultEffect = 9
            },
            new ProjectClass
            {
                Catalog= "GPU",
                Name = "4060",
                StaticLEDmount= 6,
                LightingEffects = new LightingEffectClass[]
                {
                    new LightingEffectClass
                    {
                        // Six effects with mode codes 2, 3, 5, 6, 8 and 9, so codes 4 and 7 are
                        // absent. The mode values are therefore not positions in this array:
                        // Neon's code 9 sits at position 5. Five entries set the four flags, but
                        // the Static entry sets none of them, so its flags keep the
                        // LightingEffectClass defaults rather than matching its siblings. Burst,
                        // Neon and the Breath and Cycle windows repeat the 4070 values.
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 204,
                        Speed_default = 255,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false
                    },
                    new LightingEffectClass
                    {
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 127,
                        Speed_default = 240,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = false
                    },
                    new LightingEffectClass
                    {
                        Name = "Flash",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 128,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true
                    },
                    new LightingEffectClass
                    {
                        Name = "Static",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0
                    },
                    new LightingEffectClass
                    {
                        Name = "Burst",
                        MCUeffectMode = 8,
                        Speed_max = 230,
                        Speed_min = 0,
                        Speed_default = 115,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true
                    },
                    new LightingEffectClass
                    {
                        Name = "Neon",
                        MCUeffectMode = 9,
                        Speed_max = 250,
                        Speed_min = 12,
                        Speed_default = 131,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true
                    }
                },
                DefaultEffect = 9
            },
            new ProjectClass
            {
                Catalog= "GPU",
                Name = "5090",
                StaticLEDmount= 44,
                LightingEffects = new LightingEffectClass[]
                {
                    new LightingEffectClass
                    {
                        
                        // The 22 entries form three groups by Target: ten for front, ten for back
                        // and two for logo. Within each group, exactly one entry has IsDefault set
                        // to true: Neon for front and back, and Logo for logo. Names and mode
                        // codes repeat across groups, so an effect is only identified by Target
                        // together with Name or mode. Off uses mode 0 with every flag false.
                        // QuantityEnable is true only for Burst and Supernova. Mode codes here
                        // differ from the earlier projects, with Neon at 4 and Static at 9, so a
                        // code only has meaning within its own project.
                        Target = "front",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 226,
                        Speed_default = 250,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 240,
                        Speed_default = 253,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Neon",
                        MCUeffectMode = 4,
                        Speed_max = 255,
                        Speed_min = 160,
                        Speed_default = 230,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Burst",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 235,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Supernova",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 240,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Infinity",
                        MCUeffectMode = 7,
                        Speed_max = 255,
                        Speed_min = 95,
                        Speed_default = 225,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Streamer",
                        MCUeffectMode = 8,
                        Speed_max = 243,
                        Speed_min = 105,
                        Speed_default = 200,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Static",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Wave",
                        MCUeffectMode = 10,
                        Speed_max = 255,
                        Speed_min = 185,
                        Speed_default = 231,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 226,
                        Speed_default = 250,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 240,
                        Speed_default = 253,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Neon",
                        MCUeffectMode = 4,
                        Speed_max = 255,
                        Speed_min = 160,
                        Speed_default = 230,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Burst",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 235,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Supernova",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 240,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Infinity",
                        MCUeffectMode = 7,
                        Speed_max = 255,
                        Speed_min = 95,
                        Speed_default = 225,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Streamer",
                        MCUeffectMode = 8,
                        Speed_max = 243,
                        Speed_min = 105,
                        Speed_default = 200,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Static",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Wave",
                        MCUeffectMode = 10,
                        Speed_max = 255,
                        Speed_min = 185,
                        Speed_default = 231,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "logo",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "logo",
                        Name = "Logo",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    }
                }
            },
            new ProjectClass
            {
                Catalog= "GPU",
                Name = "5070",
                StaticLEDmount= 42,
                LightingEffects = new LightingEffectClass[]
                {
              
                    new LightingEffectClass
                    {
                        
                        // Every LightingEffectClass entry here, across all three Target groups,
                        // carries the same values field for field as the 5090 project. Only
                        // StaticLEDmount differs, at 42 against 44. An edit meant for both
                        // projects must therefore be made in both places. The logo group again
                        // pairs Off with a Logo entry on mode 9, which enables brightness but not
                        // the color picker. The back Static entry also uses mode 9, but under a
                        // different Target.
                        Target = "front",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 226,
                        Speed_default = 250,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 240,
                        Speed_default = 253,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Neon",
                        MCUeffectMode = 4,
                        Speed_max = 255,
                        Speed_min = 160,
                        Speed_default = 230,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Burst",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 235,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Supernova",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 240,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Infinity",
                        MCUeffectMode = 7,
                        Speed_max = 255,
                        Speed_min = 95,
                        Speed_default = 225,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Streamer",
                        MCUeffectMode = 8,
                        Speed_max = 243,
                        Speed_min = 105,
                        Speed_default = 200,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Static",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Wave",
                        MCUeffectMode = 10,
                        Speed_max = 255,
                        Speed_min = 185,
                        Speed_default = 231,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 226,
                        Speed_default = 250,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 240,
                        Speed_default = 253,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Neon",
                        MCUeffectMode = 4,
                        Speed_max = 255,
                        Speed_min = 160,
                        Speed_default = 230,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Burst",
                        MCUeffectMode = 5,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 235,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Supernova",
                        MCUeffectMode = 6,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 240,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Infinity",
                        MCUeffectMode = 7,
                        Speed_max = 255,
                        Speed_min = 95,
                        Speed_default = 225,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Streamer",
                        MCUeffectMode = 8,
                        Speed_max = 243,
                        Speed_min = 105,
                        Speed_default = 200,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Static",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "back",
                        Name = "Wave",
                        MCUeffectMode = 10,
                        Speed_max = 255,
                        Speed_min = 185,
                        Speed_default = 231,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "logo",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        Target = "logo",
                        Name = "Logo",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    }
                }
            },
            new ProjectClass
            {
                Catalog= "GPU",
                Name = "5060",
                StaticLEDmount= 4,
                LightingEffects = new LightingEffectClass[]
                {
                    new LightingEffectClass
                    {
                        
                        // Eight entries, all with Target front, so this project has no back or
                        // logo groups. It has no Infinity (mode 7) and no Wave (mode 10), leaving
                        // codes 0, 2, 3, 4, 5, 6, 8 and 9. Some windows differ from the 5090 and
                        // 5070 projects. Neon's minimum rises to 190, giving 66 values up to 255.
                        // Burst narrows to 0 to 230 with a default of 150, Supernova to 0 to 235
                        // with 175, and Streamer to 145 to 240 with 200. Neon remains the single
                        // IsDefault entry.
                        Target = "front",
                        Name = "Off",
                        MCUeffectMode = 0,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = false,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Breath",
                        MCUeffectMode = 2,
                        Speed_max = 255,
                        Speed_min = 226,
                        Speed_default = 250,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = true,
                        DirectionEnable = false,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Cycle",
                        MCUeffectMode = 3,
                        Speed_max = 255,
                        Speed_min = 240,
                        Speed_default = 253,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Neon",
                        MCUeffectMode = 4,
                        Speed_max = 255,
                        Speed_min = 190,
                        Speed_default = 230,
                        IsDefault = true,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Burst",
                        MCUeffectMode = 5,
                        Speed_max = 230,
                        Speed_min = 0,
                        Speed_default = 150,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Supernova",
                        MCUeffectMode = 6,
                        Speed_max = 235,
                        Speed_min = 0,
                        Speed_default = 175,
                        ColorPickerEnable = true,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = true
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Streamer",
                        MCUeffectMode = 8,
                        Speed_max = 240,
                        Speed_min = 145,
                        Speed_default = 200,
                        ColorPickerEnable = false,
                        BrightnessEnable = true,
                        SpeedEnable = true,
                        DirectionEnable = true,
                        QuantityEnable = false
                    },
                    new LightingEffectClass
                    {
                        
                        Target = "front",
                        Name = "Static",
                        MCUeffectMode = 9,
                        Speed_max = 255,
                        Speed_min = 0,
                        Speed_default = 0,
                        ColorPickerEnable = true,
                        BrightnessEnable = false,
                        SpeedEnable = false,
                        DirectionEnable = false,
                        QuantityEnable = false
                    }
                }
            }
        };
    }
}
