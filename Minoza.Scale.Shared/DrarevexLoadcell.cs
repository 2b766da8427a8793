/*
 * Wraps a native scale driver handle. Open takes either a driver or a simulator handle, reads the
 * unit text and runs an authentication exchange: request, signature, response. GetWeight reads an
 * extended measurement array and turns its flags and fields into a DrarevexWeightResult. The zero
 * and tare calls pass the handle straight to the driver. IsOpen is the state that Close and
 * GetWeight check. If any step of Open fails, the handle is freed through Close and the exception
 * is rethrown.
 */
using Minoza.Scale.Hardware.Loadcell;
using System;
using System.Text;

namespace Minoza.Scale.Shared;

public class DrarevexLoadcell
{
    IntPtr loadcellHandle = default;
    /// <summary>
    /// Stays "KG" until Open replaces it with the unit the driver reports.
    /// </summary>
    string Unit = "KG";
    int[] WeigthData = new int[13];

    public bool IsOpen = false;

    public void Open(bool isSimulator = false)
    {
        try
        {
            if (isSimulator)
            {
                loadcellHandle = MettlerLoadcellWrapper.Direct_GetScaleSimulator();
            }
            else
            {
                loadcellHandle = MettlerLoadcellWrapper.Direct_GetScaleDriver();
            }
            // Set as soon as a handle exists, before the unit and authentication steps. If those
            // steps throw, Close then sees IsOpen and frees the handle instead of returning early.
            IsOpen = true;

            byte[] unit1 = new byte[32];
            byte[] unit2 = new byte[32];
            MettlerLoadcellWrapper.Direct_GetUnit(loadcellHandle, unit1, unit2);
            // The whole 32-byte buffer is decoded, so any zero bytes after the unit text stay in
            // the string.
            Unit = Encoding.UTF8.GetString(unit1);

            AuthenticationHelper.AuthenticationData aData = new AuthenticationHelper.AuthenticationData();
            // Both return codes are only written to the console. Neither one stops Open.
            int res = MettlerLoadcellWrapper.Direct_DeviceAuthenticationDataRequest(loadcellHandle, ref aData, Encoding.UTF8.GetBytes("EMSA4(SHA-256)"));
            Console.WriteLine("Auth request: " + res.ToString());
            aData = AuthenticationHelper.CreateSignature(aData);

            // Attach the signature
            int res2 = MettlerLoadcellWrapper.Direct_DeviceAuthenticationDataResponse(loadcellHandle, ref aData);
            // Freed only after the response call, which still uses the signature.
            AuthenticationHelper.FreeSignature(aData);
            Console.WriteLine("Auth response: " + res2.ToString());
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
            // A half-opened cell is freed and the error handed to the service, which then does not poll.
            Close();
            throw;
        }
    }

    public void Close()
    {
        if (!IsOpen) { Console.WriteLine("Instance already closed"); return; }

        try
        {
            // Cleared before freeing. If the free throws, a second Close returns early and does
            // not free the handle again.
            IsOpen = false;
            MettlerLoadcellWrapper.Direct_freeScaleInstance(loadcellHandle);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.StackTrace);
        }
    }

    public DrarevexWeightResult GetWeight()
    {
        DrarevexWeightResult result = new DrarevexWeightResult();

        // A closed cell yields a default result: weight 0, tare 0, no unit and the enum's default
        // state.
        if (!IsOpen) return result;
        try
        {
            int[] weightData = new int[32];
            MettlerLoadcellWrapper.Direct_GetMeasuredWeightExtended(loadcellHandle, weightData);

            // The first set flag wins. For example, with both [1] and [3] set to 1 the state is
            // Stabel. If no flag is set, the state is Unstable.
            if (weightData[1] == 1) result.State = DrarevexLoadcellState.Stabel;
            else if (weightData[2] == 1) result.State = DrarevexLoadcellState.Underloaded;
            else if (weightData[3] == 1) result.State = DrarevexLoadcellState.Overloaded;
            else result.State = DrarevexLoadcellState.Unstable;

            result.Weight = weightData[12];
            // For example, [8]=1500 and [12]=1200 give Weight 1200 and Tare 300, both in raw
            // driver integers.
            result.Tare = weightData[8] - weightData[12];
            result.Unit = Unit;
        }
        catch (AccessViolationException ex)
        {
            // Only access violations are caught here, logged and rethrown. Other exceptions pass
            // up unchanged.
            Console.WriteLine(ex.StackTrace);
            throw;
        }

        return result;
    }

    public void SetNull()
    {
        MettlerLoadcellWrapper.Direct_SetZero(loadcellHandle);
    }

    public void SetTare()
    {
        MettlerLoadcellWrapper.Direct_SetTareCompensation(loadcellHandle);
    }

    public void ClearTare()
    {
        MettlerLoadcellWrapper.Direct_ClearTare(loadcellHandle);
    }
}

public class DrarevexWeightResult
{
    public int Weight { get; set; }
    public int Tare { get; set; }
    public string Unit { get; set; }
    public DrarevexLoadcellState State { get; set; }
}
