/*
 * Immutable identity and counter data for a board, with optional date and counters.
 */
using System;

namespace Minoza.Scale.Shared.Hardware.Board
{
    public record BoardDetails(
        string Board,
        string Manufacturer,
        string SerialNumber,
        string HardwareVersion,
        string FirmwareVersion,
        DateTime? ManufacturingDate,
        int? BootCount,
        int? RunningHours);
}
