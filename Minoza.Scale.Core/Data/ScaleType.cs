namespace Minoza.Scale.Data;

/// <summary>
/// The scale model. The program names the same model in several ways; those names are aliases of one value.
/// </summary>
public enum ScaleType
{
    LibScaleService = 0,
    LibScaleService_64 = 1,

    /// <summary>UC loadcell, weight in grams.</summary>
    UC_HTT_M = 2,
    UC = UC_HTT_M,
    LabelPrinter = UC_HTT_M,

    /// <summary>UC loadcell, weight in tens of grams (shown with two decimals).</summary>
    UC_CDDT_M = 3,
    UcGeit = UC_CDDT_M,
    Floor = UC_CDDT_M,
    LabelPrinterOld = UC_CDDT_M,

    /// <summary>Drarevex scale with the Mettler printer.</summary>
    Drarevex = 4,
    Fresh = Drarevex,
    Mettler = Drarevex,
    Multihead = Drarevex,
    ShinkaScaleDefault = Drarevex,
    CSM13250 = Drarevex,
    Digital = Drarevex,

    /// <summary>Drarevex Max (large screen) with the Mettler printer.</summary>
    DrarevexMax = 5,
    Fresh2 = DrarevexMax,
    MettlerOld = DrarevexMax,
    ShinkaScaleMax = DrarevexMax,
    CSM13560XL = DrarevexMax,
    DigitalAndSelfSevice = DrarevexMax,

    Edge = 6
}
