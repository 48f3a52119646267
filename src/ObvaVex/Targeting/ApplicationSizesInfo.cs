using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Memory sections sizes
    /// </summary>
    public class ApplicationSizesInfo
    {
        /// <summary>
        /// Size in bytes of the serialized block
        /// </summary>
        private const uint BLOCK_SIZE = 24;

        /// <summary>
        /// Memory section size
        /// </summary>
        [Compare]
        public uint Ram { get; set; }

        /// <summary>
        /// Memory section size
        /// </summary>
        [Compare]
        public uint Rom { get; set; }

        /// <summary>
        /// Memory section size
        /// </summary>
        [Compare]
        public uint Retain { get; set; }

        /// <summary>
        /// Memory section size
        /// </summary>
        [Compare]
        public uint Persistent { get; set; }

        /// <summary>
        /// Memory section size
        /// </summary>
        [Compare]
        public uint Log { get; set; }

        /// <summary>
        /// Memory section size
        /// </summary>
        [Compare]
        public uint Nfc { get; set; }


        /// <summary>
        /// Ctor
        /// </summary>
        public ApplicationSizesInfo()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationSizesInfo"/> class.
        /// </summary>
        /// <param name="tdef"></param>
        public ApplicationSizesInfo(TargetInfo tdef)
        {
            var rom = tdef.Runtime.GetSegment(MemorySegment.Rom);
            Ram = tdef.Runtime.GetSegment(MemorySegment.Ram).MaxSize;
            Rom = rom.MaxSize;
            Retain = tdef.Runtime.GetSegment(MemorySegment.Retain).MaxSize;
            Persistent = tdef.Runtime.GetSegment(MemorySegment.Persistent).MaxSize;
            Log = tdef.Runtime.GetSegment(MemorySegment.Log).MaxSize;
            Nfc = tdef.Runtime.GetSegment(MemorySegment.Nfc).MaxSize;
        }

        /// <summary>
        /// Deserialize from buffer
        /// </summary>
        /// <param name="data"></param>
        public ApplicationSizesInfo(byte[] data)
        {
            var offset = 0;

            Ram = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Rom = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Retain = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Persistent = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Log = BitConverter.ToUInt32(data, offset);
            offset += 4;
            Nfc = BitConverter.ToUInt32(data, offset);
        }

        /// <summary>
        /// Serializer
        /// </summary>
        /// <returns></returns>
        public byte[] GetBytes()
        {
            var list = new List<byte>();

            list.AddRange(BitConverter.GetBytes(Ram));
            list.AddRange(BitConverter.GetBytes(Rom));
            list.AddRange(BitConverter.GetBytes(Retain));
            list.AddRange(BitConverter.GetBytes(Persistent));
            list.AddRange(BitConverter.GetBytes(Log));
            list.AddRange(BitConverter.GetBytes(Nfc));

            return list.ToArray();
        }

        /// <summary>
        /// Gets if this size is greater than other's
        /// </summary>
        /// <param name="other"></param>
        /// <param name="errorMessage">Compilation error</param>
        /// <returns></returns>
        public bool GreaterThan(ApplicationSizesInfo other, out string errorMessage)
        {
            errorMessage = "";
            var ret = false;
            var properties = GetType().GetMembers().OfType<PropertyInfo>().Where(f => f.GetCustomAttributes(typeof(CompareAttribute), false).Length > 0);
            foreach (var item in properties)
            {
                var unsignedValue = (uint)GetType().GetProperty(item.Name).GetValue(this);
                var otherUnsingnedValue = (uint)other.GetType().GetProperty(item.Name).GetValue(other);

                if (unsignedValue > otherUnsingnedValue)
                {
                    errorMessage = errorMessage + item.Name + ", ";
                    ret = true;
                }
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorMessage = errorMessage.TrimEnd(',', ' ');
                errorMessage =  string.Format(TargetingStrings.MemorySectionOverCame, errorMessage);
            }

            return ret;
        }


        /// <summary>
        /// Indicates that a property should be used in comparation
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        private class CompareAttribute : Attribute
        {
            /// <summary>
            /// Ctor
            /// </summary>
            public CompareAttribute()
            {
            }
        }
    }
}
