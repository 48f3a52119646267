/*
 * Notify takes a title, an integer id and a dictionary of string key-value arguments.
 */
using System;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface INotificationService
    {
        void Notify(String title, int id, Dictionary<String, String> args);
    }
}
