/*
 * Reports the idiom both as a string and as a TargetIdiom value.
 */
using System;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IIdiomService
    {
        String GetIdiom();
        TargetIdiom GetTargetIdiom();
    }
}
