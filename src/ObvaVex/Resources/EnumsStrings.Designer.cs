namespace ObvaVex.Resources {
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, com a finalidade de pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class EnumsStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal EnumsStrings() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObvaVex.Resources.EnumsStrings", typeof(EnumsStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recurso que usam essa classe de recurso de tipo de alta segurança.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Value changed.
        /// </summary>
        public static string BreakpointConditionMode_Changed {
            get {
                return ResourceManager.GetString("BreakpointConditionMode_Changed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Is True.
        /// </summary>
        public static string BreakpointConditionMode_IsTrue {
            get {
                return ResourceManager.GetString("BreakpointConditionMode_IsTrue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a None.
        /// </summary>
        public static string BreakpointConditionMode_None {
            get {
                return ResourceManager.GetString("BreakpointConditionMode_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Always.
        /// </summary>
        public static string BreakpointHitCounterMode_Always {
            get {
                return ResourceManager.GetString("BreakpointHitCounterMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Is Equal.
        /// </summary>
        public static string BreakpointHitCounterMode_IsEqual {
            get {
                return ResourceManager.GetString("BreakpointHitCounterMode_IsEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Is Greater or Equal.
        /// </summary>
        public static string BreakpointHitCounterMode_IsGreaterOrEqual {
            get {
                return ResourceManager.GetString("BreakpointHitCounterMode_IsGreaterOrEqual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Is Multiple.
        /// </summary>
        public static string BreakpointHitCounterMode_IsMultiple {
            get {
                return ResourceManager.GetString("BreakpointHitCounterMode_IsMultiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Always.
        /// </summary>
        public static string BreakpointInstanceMode_Always {
            get {
                return ResourceManager.GetString("BreakpointInstanceMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Instance is.
        /// </summary>
        public static string BreakpointInstanceMode_InstanceIs {
            get {
                return ResourceManager.GetString("BreakpointInstanceMode_InstanceIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Instance is not.
        /// </summary>
        public static string BreakpointInstanceMode_InstanceIsNot {
            get {
                return ResourceManager.GetString("BreakpointInstanceMode_InstanceIsNot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Always.
        /// </summary>
        public static string BreakpointTaskMode_Always {
            get {
                return ResourceManager.GetString("BreakpointTaskMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Task is.
        /// </summary>
        public static string BreakpointTaskMode_TaskIs {
            get {
                return ResourceManager.GetString("BreakpointTaskMode_TaskIs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Task is not.
        /// </summary>
        public static string BreakpointTaskMode_TaskIsNot {
            get {
                return ResourceManager.GetString("BreakpointTaskMode_TaskIsNot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a All Open Documents.
        /// </summary>
        public static string FindAndReplaceScope_AllOpenDocuments {
            get {
                return ResourceManager.GetString("FindAndReplaceScope_AllOpenDocuments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Current Document.
        /// </summary>
        public static string FindAndReplaceScope_CurrentDocument {
            get {
                return ResourceManager.GetString("FindAndReplaceScope_CurrentDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Current Project.
        /// </summary>
        public static string FindAndReplaceScope_CurrentProject {
            get {
                return ResourceManager.GetString("FindAndReplaceScope_CurrentProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Custom Folder.
        /// </summary>
        public static string FindAndReplaceScope_CustomFolder {
            get {
                return ResourceManager.GetString("FindAndReplaceScope_CustomFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Entire Solution.
        /// </summary>
        public static string FindAndReplaceScope_EntireSolution {
            get {
                return ResourceManager.GetString("FindAndReplaceScope_EntireSolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Selection.
        /// </summary>
        public static string FindAndReplaceScope_Selection {
            get {
                return ResourceManager.GetString("FindAndReplaceScope_Selection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a IDE Disabled.
        /// </summary>
        public static string IdeMode_IDEDisabled {
            get {
                return ResourceManager.GetString("IdeMode_IDEDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Modbus.
        /// </summary>
        public static string IdeMode_ModbusShared {
            get {
                return ResourceManager.GetString("IdeMode_ModbusShared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a DE.
        /// </summary>
        public static string Languages_DE {
            get {
                return ResourceManager.GetString("Languages_DE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a EN.
        /// </summary>
        public static string Languages_EN {
            get {
                return ResourceManager.GetString("Languages_EN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a FR.
        /// </summary>
        public static string Languages_FR {
            get {
                return ResourceManager.GetString("Languages_FR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a IT.
        /// </summary>
        public static string Languages_IT {
            get {
                return ResourceManager.GetString("Languages_IT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a PT.
        /// </summary>
        public static string Languages_PT {
            get {
                return ResourceManager.GetString("Languages_PT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a ZH.
        /// </summary>
        public static string Languages_ZH {
            get {
                return ResourceManager.GetString("Languages_ZH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Coil Status (0x) read/write.
        /// </summary>
        public static string ModbusKind_CoilStatus {
            get {
                return ResourceManager.GetString("ModbusKind_CoilStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Holding Register (4x) read/write.
        /// </summary>
        public static string ModbusKind_HoldingRegister {
            get {
                return ResourceManager.GetString("ModbusKind_HoldingRegister", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Input Register (3x) read only.
        /// </summary>
        public static string ModbusKind_InputRegister {
            get {
                return ResourceManager.GetString("ModbusKind_InputRegister", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Input Status (1x) read only.
        /// </summary>
        public static string ModbusKind_InputStatus {
            get {
                return ResourceManager.GetString("ModbusKind_InputStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a Always.
        /// </summary>
        public static string PostBuildRunMode_Always {
            get {
                return ResourceManager.GetString("PostBuildRunMode_Always", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Consulta uma cadeia de caracteres localizada semelhante a On Success.
        /// </summary>
        public static string PostBuildRunMode_OnSuccess {
            get {
                return ResourceManager.GetString("PostBuildRunMode_OnSuccess", resourceCulture);
            }
        }
    }
}
