using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ObvaVex.Targeting
{
    public class ModbusCommandsInfo : IEquatable<ModbusCommandsInfo>
    {
        public const int MIN_COILS = 1;
        public const int MIN_REGISTERS = 1;
        public const int MAX_COILS = 2000;
        public const int MAX_INPUTS = 2000;
        public const int MAX_HOLDING_REGISTERS = 125;
        public const int MAX_INPUT_REGISTERS = 125;

        public ModbusCommandsInfo()
        {
        }

        public static ModbusCommandsInfo Default { get; } = new ModbusCommandsInfo();

        [XmlAttribute("F1"), DefaultValue(MAX_COILS)]
        public ushort ReadCoils { get; set; } = MAX_COILS;

        [XmlAttribute("F2"), DefaultValue(MAX_INPUTS)]
        public ushort ReadInputStatus { get; set; } = MAX_INPUTS;

        [XmlAttribute("F3"), DefaultValue(MAX_HOLDING_REGISTERS)]
        public ushort ReadHoldingRegisters { get; set; } = MAX_HOLDING_REGISTERS;

        [XmlAttribute("F4"), DefaultValue(MAX_INPUT_REGISTERS)]
        public ushort ReadInputRegisters { get; set; } = MAX_INPUT_REGISTERS;

        [XmlAttribute("F5"), DefaultValue(1)]
        public ushort WriteSingleCoil { get; set; } = MIN_COILS;

        [XmlAttribute("F6"), DefaultValue(1)]
        public ushort WriteSingleRegister { get; set; } = MIN_REGISTERS;

        [XmlAttribute("F15"), DefaultValue(MAX_COILS)]
        public ushort WriteMultipleCoils { get; set; } = MAX_COILS;

        [XmlAttribute("F16"), DefaultValue(MAX_HOLDING_REGISTERS)]
        public ushort WriteMultipleRegisters { get; set; } = MAX_HOLDING_REGISTERS;

        public override int GetHashCode()
        {
            return ReadCoils ^ (ReadInputStatus << 2) ^ (ReadHoldingRegisters << 4) ^ (ReadInputRegisters << 6)
                ^ (WriteSingleCoil << 8) ^ (WriteSingleRegister << 10) ^ (WriteMultipleCoils << 12) ^ (WriteMultipleRegisters << 14);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ModbusCommandsInfo);
        }

        public bool Equals(ModbusCommandsInfo other)
        {
            if (other == null) return false;
            return
                ReadCoils == other.ReadCoils &&
                ReadInputStatus == other.ReadInputStatus &&
                ReadHoldingRegisters == other.ReadHoldingRegisters &&
                ReadInputRegisters == other.ReadInputRegisters &&
                WriteSingleCoil == other.WriteSingleCoil &&
                WriteSingleRegister == other.WriteSingleRegister &&
                WriteMultipleCoils == other.WriteMultipleCoils &&
                WriteMultipleRegisters == other.WriteMultipleRegisters;
        }
    }
}
