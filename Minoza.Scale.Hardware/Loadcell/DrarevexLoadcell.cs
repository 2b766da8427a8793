/*
 * Wraps one Mettler loadcell handle. Open gets a driver or simulator handle, reads the unit and
 * runs the device authentication handshake. GetWeight turns the extended weight array into a
 * state, a weight and a tare, and Close frees the handle. IsOpen guards GetWeight and Close, but
 * zero, tare and clear-tare pass the handle to the driver without that check, so call them only
 * between Open and Close.
 */
using System.Text;

namespace Minoza.Scale.Hardware.Loadcell;

public class DrarevexLoadcell
{
    private IntPtr loadcellHandle;
    private string Unit = "KG";
    private readonly int[] WeigthData = new int[13];
    public bool IsOpen;

    public void Open(bool isSimulator = false)
    {
        try
        {
            if (isSimulator)
                loadcellHandle = MettlerLoadcellWrapper.Direct_GetScaleSimulator();
            else
                loadcellHandle = MettlerLoadcellWrapper.Direct_GetScaleDriver();

            // This is set as soon as a handle exists, so that the catch below can free it through
            // Close if the unit read or the handshake fails. A failure while getting the handle
            // leaves it false, and Close then only prints.
            IsOpen = true;

            // Get unit
            var unitData = new byte[32];
            var serialNumber = new byte[32];
            MettlerLoadcellWrapper.Direct_GetUnit(loadcellHandle, unitData, serialNumber);
            Unit = Encoding.UTF8.GetString(unitData);

            // Authentication required by the API:
            // https://engineering.mt.com/docs/Catalog/415854405115/2.17.0.64323/Getting_started/Authentication/#about-sha-256-vs-sha-1
            var authRequest = new AuthenticationHelper.AuthenticationData();
            // The handshake runs in this order: the driver fills authRequest, CreateSignature
            // returns it signed, the response call hands it back, and FreeSignature gets the
            // signed data.
            var authRequestCode = MettlerLoadcellWrapper.Direct_DeviceAuthenticationDataRequest(loadcellHandle,
                ref authRequest,
                Encoding.UTF8.GetBytes("EMSA4(SHA-256)"));
            // Both codes are only printed, and Open goes on whatever they are.
            Console.WriteLine("Auth request: " + authRequestCode);

            authRequest = AuthenticationHelper.CreateSignature(authRequest);

            var authResponseCode =
                MettlerLoadcellWrapper.Direct_DeviceAuthenticationDataResponse(loadcellHandle, ref authRequest);
            AuthenticationHelper.FreeSignature(authRequest);

            //Verify successful authentication for MasterData Bi-Directional
            Console.WriteLine("Auth response: " + authResponseCode);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
            // A half-opened cell is freed and the error handed to the service, which then does not poll.
            Close();
            throw;
        }
    }

    public void Close()
    {
        if (IsOpen == false)
        {
            Console.WriteLine("Instance already closed");
            return;
        }

        try
        {
            // This is cleared before the free, so the instance counts as closed even if the driver
            // call throws, and a second Close returns early.
            IsOpen = false;
            MettlerLoadcellWrapper.Direct_freeScaleInstance(loadcellHandle);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.StackTrace);
        }
    }

    public DrarevexWeightResult GetWeight()
    {
        var weightResult = new DrarevexWeightResult();
        // A closed cell yields a default result and makes no driver call.
        if (!IsOpen) return weightResult;

        try
        {
            var aiAvailableInfo = new int[32];
            // weigthData[0] = weightinfomarker
            // weigthData[1] = isStable
            // weigthData[2] = isUnderLoad
            // weigthData[3] = isOverLoad
            // weigthData[4] = unused
            // weigthData[5] = unused
            // weigthData[6] = unused
            // weigthData[7] = unused
            // weigthData[8] = grossWeigth
            // weigthData[9] = netWeight
            // weigthData[10] = tareset
            // weigthData[11] = inMotion
            // weigthData[12] = weight
            // https://www.mt.com/jp/ja/home/catalog/laWeb/blocks-category/softwarecat/keywords_section_dotnet/dotnet-get-weight-extended.html
            MettlerLoadcellWrapper.Direct_GetMeasuredWeightExtended(loadcellHandle, aiAvailableInfo);

            // The flags are checked in this order, so the stable flag wins: with [1]=1 and [3]=1
            // the state is Stabel, and with no flag set it is Unstable.
            if (aiAvailableInfo[1] == 1)
                weightResult.State = DrarevexLoadcellState.Stabel;
            else if (aiAvailableInfo[2] == 1)
                weightResult.State = DrarevexLoadcellState.Underloaded;
            else if (aiAvailableInfo[3] == 1)
                weightResult.State = DrarevexLoadcellState.Overloaded;
            else
                weightResult.State = DrarevexLoadcellState.Unstable;

            //weigth
            weightResult.Weight = aiAvailableInfo[12];
            // Tare is the gross slot minus the weight slot. For example, gross 1500 and weight
            // 1250 give 250, in the driver's raw integer units.
            weightResult.Tare = aiAvailableInfo[8] - aiAvailableInfo[12];
            weightResult.Unit = Unit;
        }
        catch (AccessViolationException e)
        {
            Console.WriteLine(e.StackTrace);
            throw;
        }

        return weightResult;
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
