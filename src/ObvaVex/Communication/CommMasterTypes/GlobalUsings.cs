// Callers outside ObvaVex.Communication name the types of the namespace
// ObvaVex.Communication.CommMasterTypes as CommMasterTypes.X.
global using CommMasterTypes = ObvaVex.Communication.CommMasterTypes;
