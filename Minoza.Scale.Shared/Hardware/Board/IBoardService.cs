/*
 * Board contract: reads details and display state, and sets brightness percent.
 */
namespace Minoza.Scale.Shared.Hardware.Board
{
    public interface IBoardService
    {
        BoardDetails GetBoardDetails();
        DisplayState GetDisplayState();
        bool SetBrightness(int percent);
    }


}
