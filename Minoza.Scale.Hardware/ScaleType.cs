/*
 * The scale model. Where the model is the same as one of Minoza.Scale.Data.ScaleType, the number is the same,
 * so AppStatus.ScaleType reads alike from both programs. Each model has one name here, because the kitchen
 * settings page offers one button per value of this enum.
 */
namespace Minoza.Scale.Hardware;

public enum ScaleType
{
    /// <summary>No loadcell: the weight comes from the simulator.</summary>
    Test = 0,

    /// <summary>UC loadcell, weight in grams.</summary>
    UcHttM = 2,

    /// <summary>UC loadcell, weight in tens of grams.</summary>
    UcCddtM = 3,

    /// <summary>Drarevex scale: Mettler-Toledo loadcell and printer PID 0x300C.</summary>
    Drarevex = 4,

    /// <summary>Drarevex Max (large screen): Mettler-Toledo loadcell and printer PID 0x300C.</summary>
    DrarevexMax = 5,

    UC_CDDT_S = 7,
    DRAREVEX_SIM = 8,
    DRAREVEX_FA_300 = 9,
}
