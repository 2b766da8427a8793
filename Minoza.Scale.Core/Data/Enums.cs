namespace Minoza.Scale.Data;

/// <summary>Sale unit of a product.</summary>
public enum Unit
{
    Kilogram = 0,
    Kg = Kilogram,
    KG = Kilogram,
    kilogram = Kilogram,
    Weight = Kilogram,

    Piece = 1,
    PCS = Piece,
    piece = Piece,
    Count = Piece,
    Whole = Piece
}

/// <summary>Kind of a label item.</summary>
public enum ItemType
{
    Text = 0,
    Rectangle = 1,
    Line = 2,
    Logo = 3,
    Image = Logo,
    Code11 = 4,
    Barcode = Code11,
    QrCode = 5,
    Code2d = 6,
    Code128Barcode = 7
}

/// <summary>Font style of a label item, in the order of SixLabors.Fonts.FontStyle.</summary>
public enum LabelFontStyle
{
    Regular = 0,
    Bold = 1,
    Italic = 2,
    BoldItalic = 3
}

/// <summary>Where the scale takes its products and labels from.</summary>
public enum DataSource
{
    Local = 0,
    TelsaFen = 1
}

/// <summary>What the customer screen of a department shows.</summary>
public enum CustomerScreenType
{
    Default = 0,
    PromotionsOnly = 1
}

public enum AppoimentStatus
{
    New = 0,
    Ordered = 1,
    Confirmed = 2,
    Cancelled = 3
}

/// <summary>Unit of a recipe step quantity.</summary>
public enum RecipeUnit
{
    Kilogram = 0,
    Gram = 1,
    Milligram = 2,
    Percent = 3,
    Hour = 4,
    Minute = 5
}

/// <summary>Kind of a recipe step.</summary>
public enum StepType
{
    /// <summary>Weigh an absolute quantity.</summary>
    Weight = 0,
    Weigh = Weight,

    /// <summary>Weigh a percentage of the batch.</summary>
    Percentage = 1,
    ReWeigh = Percentage,

    /// <summary>Wait a time span, optionally at a temperature.</summary>
    Time = 2,
    Timer = Time,
    Wait = Time,

    /// <summary>A manual action.</summary>
    Manual = 3
}
