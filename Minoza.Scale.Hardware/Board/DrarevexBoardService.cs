/*
 * Thin wrapper over KEApiCS calls for board info, boot count and backlight on channel 1.
 * Initialize and set report success as a zero return code, while the getters discard the return
 * code and return whatever the out argument holds.
 */
namespace Minoza.Scale.Hardware.Board;

public class DrarevexBoardService
{
    public bool InitializeBoard()
    {
        return KEApiCS.KEApiLibInitialize() == 0;
    }

    public KEApiCS.Keapi_Board_Info GetBoardInfo()
    {
        KEApiCS.KEApiGetBoardInfo(out var boardInfo);
        return boardInfo;
    }

    public int GetBootCount()
    {
        KEApiCS.KEApiGetBootCounter(out var bootCounter);
        return bootCounter;
    }

    public int GetBacklightValue()
    {
        const int backlightChannel = 1;
        KEApiCS.KEApiGetBacklightValue(backlightChannel, out var backlightValue);
        return backlightValue;
    }

    public bool SetBacklightValue(int backlightValue)
    {
        const int backlightChannel = 1;
        return KEApiCS.KEApiSetBacklightValue(backlightChannel, backlightValue) == 0;
    }
}
