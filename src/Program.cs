using System;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Globalization;

namespace TValueApp.Desktop
{
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
        [STAThread]

		public static void Main()
		{
            // Each run starts with a fresh log, so only the current session is kept.
            Logging.DeleteLogFile();
            Logging.CreateLogFile();

            String msg = String.Format("Program.cs, Main");
            Logging.Log(msg);

            Logging.TestFileOperations();

            // Must be attached before EntryPoint runs so that bundled assemblies can be found the
            // first time a type from them is needed.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnResolveAssembly);

            string[] args = Environment.GetCommandLineArgs();
			EntryPoint.Main(args);
		}
        /// <summary>
        /// This method is called when the .NET Framework cannot find a referenced assembly for the application.
        /// </summary>
        #region OnResovleAssembly
        static Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            Logging.Log("Program.cs, OnResolveAssembly started.");
            Assembly thisAssembly = Assembly.GetExecutingAssembly();

            //Get the Name of the AssemblyFile
            var assemblyName = new AssemblyName(args.Name);
            var dllName = assemblyName.Name + ".dll";

            //Load from Embedded Resources - This function is not called if the Assembly is in the Application Folder
            if (assemblyName.CultureInfo != null && !assemblyName.CultureInfo.Equals(CultureInfo.InvariantCulture))
            {
                dllName = string.Format("{0}\\{1}", assemblyName.CultureInfo, dllName);
            }

            string msg = String.Format("Program.cs, OnResolveAssembly, path='{0}'", dllName);
            Logging.Log(msg);

            using (Stream resFilestream = thisAssembly.GetManifestResourceStream(dllName))
            {
                if (resFilestream == null)
                {
                    Logging.Log("Program.cs, OnResolveAssembly returns null.");
                    return null;
                }

                byte[] assemblyRawBytes = new byte[resFilestream.Length];
                // A single Read call is trusted to fill the whole buffer.
                resFilestream.Read(assemblyRawBytes, 0, assemblyRawBytes.Length);
                Assembly result = Assembly.Load(assemblyRawBytes);
                Logging.Log("Program.cs, OnResolveAssembly returns assemblyRawBytes.");
                return result;
            }
        }
        #endregion
    }
}
