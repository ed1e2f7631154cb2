namespace RecordTypeExporter.Properties {
    /// <summary>
    ///Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или убрать член, измените ваш
    // файл ResX и повторно запустите ResGen с параметром /str или перестройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        /// <summary>
        ///Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RecordTypeExporter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AtLeastOneFinal {
            get {
                return ResourceManager.GetString("AtLeastOneFinal", resourceCulture);
            }
        }
        
        internal static string AtLeastOneFinalFlow {
            get {
                return ResourceManager.GetString("AtLeastOneFinalFlow", resourceCulture);
            }
        }
        
        internal static string ErrorDetected {
            get {
                return ResourceManager.GetString("ErrorDetected", resourceCulture);
            }
        }
        
        internal static string ErrorGetActions {
            get {
                return ResourceManager.GetString("ErrorGetActions", resourceCulture);
            }
        }
        
        internal static string ErrorGetFlows {
            get {
                return ResourceManager.GetString("ErrorGetFlows", resourceCulture);
            }
        }
        
        internal static string ErrorGetStates {
            get {
                return ResourceManager.GetString("ErrorGetStates", resourceCulture);
            }
        }
        
        internal static string FinalFlowsWithoutNames {
            get {
                return ResourceManager.GetString("FinalFlowsWithoutNames", resourceCulture);
            }
        }
        
        internal static string FlowMustHaveName {
            get {
                return ResourceManager.GetString("FlowMustHaveName", resourceCulture);
            }
        }
        
        internal static string FlowMustHaveStates {
            get {
                return ResourceManager.GetString("FlowMustHaveStates", resourceCulture);
            }
        }
        
        internal static string MaxNameLen {
            get {
                return ResourceManager.GetString("MaxNameLen", resourceCulture);
            }
        }
        
        internal static string ModifyActionTitle {
            get {
                return ResourceManager.GetString("ModifyActionTitle", resourceCulture);
            }
        }
        
        internal static string MustInit {
            get {
                return ResourceManager.GetString("MustInit", resourceCulture);
            }
        }
        
        internal static string MustInitFlow {
            get {
                return ResourceManager.GetString("MustInitFlow", resourceCulture);
            }
        }
        
        internal static string NoActionsFind {
            get {
                return ResourceManager.GetString("NoActionsFind", resourceCulture);
            }
        }
        
        internal static string NoDataToValidate {
            get {
                return ResourceManager.GetString("NoDataToValidate", resourceCulture);
            }
        }
        
        internal static string NoDiagram {
            get {
                return ResourceManager.GetString("NoDiagram", resourceCulture);
            }
        }
        
        internal static string NoDiagramFind {
            get {
                return ResourceManager.GetString("NoDiagramFind", resourceCulture);
            }
        }
        
        internal static string NoFlows {
            get {
                return ResourceManager.GetString("NoFlows", resourceCulture);
            }
        }
        
        internal static string NoInitFind {
            get {
                return ResourceManager.GetString("NoInitFind", resourceCulture);
            }
        }
        
        internal static string NoMatrixFind {
            get {
                return ResourceManager.GetString("NoMatrixFind", resourceCulture);
            }
        }
        
        internal static string NoSameFlows {
            get {
                return ResourceManager.GetString("NoSameFlows", resourceCulture);
            }
        }
        
        internal static string NoSameStateName {
            get {
                return ResourceManager.GetString("NoSameStateName", resourceCulture);
            }
        }
        
        internal static string NoSelfFlows {
            get {
                return ResourceManager.GetString("NoSelfFlows", resourceCulture);
            }
        }
        
        internal static string NoStates {
            get {
                return ResourceManager.GetString("NoStates", resourceCulture);
            }
        }
        
        internal static string NoStatesFind {
            get {
                return ResourceManager.GetString("NoStatesFind", resourceCulture);
            }
        }
        
        internal static string OldEntityInfoError {
            get {
                return ResourceManager.GetString("OldEntityInfoError", resourceCulture);
            }
        }
        
        internal static string OnlyOneInit {
            get {
                return ResourceManager.GetString("OnlyOneInit", resourceCulture);
            }
        }
        
        internal static string OnlyOneInitFlow {
            get {
                return ResourceManager.GetString("OnlyOneInitFlow", resourceCulture);
            }
        }
        
        internal static string RusEng_Dgt {
            get {
                return ResourceManager.GetString("RusEng_Dgt", resourceCulture);
            }
        }
        
        internal static string SameFlowNameSameEnd {
            get {
                return ResourceManager.GetString("SameFlowNameSameEnd", resourceCulture);
            }
        }
        
        internal static string StatesWithFlows {
            get {
                return ResourceManager.GetString("StatesWithFlows", resourceCulture);
            }
        }
        
        internal static string UserCancel {
            get {
                return ResourceManager.GetString("UserCancel", resourceCulture);
            }
        }
    }
}
