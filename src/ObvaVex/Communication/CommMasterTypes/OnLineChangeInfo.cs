/*
 * One add, remove or update item for an online change, keyed by a short id. Content is optional
 * and defaults to null, and every property is set only in the constructor.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    public class OnLineChangeInfo
    {
        public OnLineChangeAction Action { get; private set; }
        public short Id { get; private set; }
        public byte[] Content { get; private set; }

        public OnLineChangeInfo(OnLineChangeAction action, short id, byte[] content = null)
        {
            Action = action;
            Id = id;
            Content = content;
        }
    }
}
