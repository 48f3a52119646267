/*
 * Update takes a workspace, an onFinish callback that receives a string, the file bytes and a
 * LoadingOperation.
 */
using ObvaVex.Components.Services;
using System;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IUpdateService
    {
        void Update(MobileWorkspace mobileWorkspace, Action<string> onFinish, byte[] file, LoadingOperation operation);
    }
}
