#pragma warning disable 1591

namespace WinGraph {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        /// <summary>
        /// ProductName
        /// </summary>
        public static string ProductName
        {
            get {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                if( assembly != null ) {
                    object[] attribs = assembly.GetCustomAttributes(
                        typeof(System.Reflection.AssemblyProductAttribute), false);
                    if( attribs.Length > 0 ) {
                        System.Reflection.AssemblyProductAttribute productAttrib =
                            attribs[0] as System.Reflection.AssemblyProductAttribute;
                        return productAttrib.Product;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// ProductCopyright
        /// </summary>
        public static string ProductCopyright
        {
            get {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                if( assembly != null ) {
                    object[] attribs = assembly.GetCustomAttributes(
                        typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                    if( attribs.Length > 0 ) {
                        System.Reflection.AssemblyCopyrightAttribute copyrightAttrib =
                            attribs[0] as System.Reflection.AssemblyCopyrightAttribute;
                        return copyrightAttrib.Copyright;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// ProductVersion
        /// </summary>
        public static string ProductVersion
        {
            get {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                if( assembly != null ) {
                    object[] attribs = assembly.GetCustomAttributes(
                        typeof(System.Reflection.AssemblyFileVersionAttribute), false);
                    if( attribs.Length > 0 ) {
                        System.Reflection.AssemblyFileVersionAttribute productAttrib =
                            attribs[0] as System.Reflection.AssemblyFileVersionAttribute;
                        return productAttrib.Version;
                    }
                }
                return "";
            }
        }

        public App()
        {
            Settings.Instance.Load();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("Window1.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main() {
            System.Windows.SplashScreen splashScreen = new System.Windows.SplashScreen("image/splashscreen.jpg");
            splashScreen.Show(true);
            WinGraph.App app = new WinGraph.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

#pragma warning restore 1591
