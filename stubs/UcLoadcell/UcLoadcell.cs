/*
 * Plain stand-in for UcLoadcell, which unlocks the UC loadcell over the JIDA board's I2C bus 0, address 0xC0.
 * The bytes of that unlock are device knowledge that is not in the repo, so this stand-in writes nothing:
 * ReOpenBoardCommunication reports that the unlock was not done, and CloseBoard forgets the board handle.
 * Used by Minoza.Scale.Hardware and Minoza.Scale.Shared UcWeightService.
 */
namespace Minoza.Scale.Hardware.Loadcell;

public class UcLoadcell
{
    private IntPtr _boardHandle;

    public UcLoadcell(IntPtr boardHandle)
    {
        _boardHandle = boardHandle;
    }

    /// <summary>Unlocks the loadcell; true only when every I2C write succeeded. Nothing is written here.</summary>
    public bool ReOpenBoardCommunication() => false;

    public void CloseBoard()
    {
        _boardHandle = IntPtr.Zero;
    }
}
