/*
 * Thin wrapper over the KEApi native calls: it initializes the library, reads board info, boot
 * count and backlight value, and writes the backlight. A status of 0 counts as success where it is
 * checked. The getters ignore the returned status and hand back whatever the out value holds.
 */
using Minoza.Scale.Hardware.Board;
using System.Runtime;
using System.Diagnostics.CodeAnalysis;
using static Minoza.Scale.Hardware.Board.KEApiCS;

namespace Minoza.Scale.Shared.Hardware.Board.Drarevex
{
    /// <summary>
    /// Drarevex board handle wrapper class
    /// </summary>
    public class DrarevexBoardHandleService
    {
        public bool InitializeBoard()
        {
            return (KEApiLibInitialize() == 0);
        }

        public Keapi_Board_Info GetBoardInfo()
        {
            KEApiGetBoardInfo(out var boardInfo);
            return boardInfo;
        }

        public int GetBootCount()
        {
            int bootCount = 0;
            KEApiGetBootCounter(out bootCount);

            return bootCount;
        }

        public int GetBacklightValue()
        {
            int backlightValue = 0;
            // Get and set both pass 1 as the first argument, so they address the same target.
            KEApiGetBacklightValue(1, out backlightValue);

            return backlightValue;
        }

        public bool SetBacklightValue(int backlightValue)
        {
            return (KEApiSetBacklightValue(1, backlightValue) == 0);
        }
    }
}
