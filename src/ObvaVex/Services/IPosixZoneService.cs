/*
 * Turns a TimeZoneInfo into a POSIX time zone string.
 */
using System;

namespace ObvaVex.Services
{
    public interface IPosixZoneService
    {
        string GetPosixString(TimeZoneInfo timeZoneInfo);
        void LoadPosixZoneInfo();
    }
}
