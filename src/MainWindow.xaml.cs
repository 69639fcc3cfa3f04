/*
 * Drives a desktop window that takes an input workbook path and an output path, checks them, and
 * runs a three-step job on one shared RP_Parser: open the file, expand macros, then run RP_doJob
 * on a background thread. Each step handler first gets the parser through getRP_ParserInstance,
 * which rechecks the paths and pushes the output path and display options into it. The Open,
 * Expand and Do Calc handlers do nothing while the job thread is alive, and the Start button
 * chains the three steps in that order. Paths and check boxes are loaded from application settings
 * at start and saved on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using OxyCalcLibrary;

using System.IO;

using System.Diagnostics;


using RoadPlus.Models;
using Microsoft.Win32;

namespace RoadPlus
{
    /// <summary>
    /// Logica di interazione per MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created on the first call that passes all checks and then reused for every step and run,
        /// so options set on it carry over between runs; null until then.
        /// </summary>
        RP_Parser m_myRoadPlus = null;

        /// <summary>
        /// Null until a job is started and again after OnCalcEnd; while it holds a live thread, the
        /// Open, Expand and Do Calc handlers return without acting.
        /// </summary>
        Thread myCalcThread = null;
        /// <summary>
        /// True once the user has agreed to overwrite the current output path, either at the prompt
        /// or by picking it in the save dialog; cleared whenever the output text changes, so a new
        /// path is asked about again.
        /// </summary>
        bool m_bAlreadyAskedForOverwrite;
       
        public MainWindow()
        {
            // The count includes this process, so a result above one means another copy with the
            // same process name is already running.
            Process currentProcess = Process.GetCurrentProcess();
            if (Process.GetProcesses()
            .Where(p => p.ProcessName == currentProcess.ProcessName).Count() > 1)
            {
                MessageBox.Show("Another instance is already running.");
                // Returning right after Shutdown skips InitializeComponent, so nothing after this
                // point may run on these paths.
                Application.Current.Shutdown();
                return;
            }

            if (cRegistrazione.canRun() == false)
            {
                Application.Current.Shutdown();
                return;
            }

            // A false result does not stop start-up; the user is only warned and the window opens
            // as usual.
            if (cRegistrazione.getModulo_RoadPlus() == false)
            {
                MessageBox.Show("No RoadPlus License,\n\"Automatic Road Calculation\" will run in demo mode\nOnly the first 3 rows will be calculated", 
                    "Warning - RoadPlus.exe",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            InitializeComponent();
            
            dataGrid.Visibility = System.Windows.Visibility.Hidden;

            textBox_inFile.Text = RoadPlus.Properties.Settings.Default.FileIn;
            textBox_outFile.Text = RoadPlus.Properties.Settings.Default.FileOut;

            m_bAlreadyAskedForOverwrite = false;
            // The slider covers the ThreadPriority range, Lowest 0 to Highest 4, and starts at
            // Normal 2; the handlers cast the slider value back to the enum.
            slider_priority.Minimum = (int) System.Threading.ThreadPriority.Lowest;
            slider_priority.Maximum = (int) System.Threading.ThreadPriority.Highest;
            slider_priority.Value = (int)System.Threading.ThreadPriority.Normal;
            checkBox_ShowExcel.IsChecked = RoadPlus.Properties.Settings.Default.ShowExcel;
            checkBox_SavePdf.IsChecked = RoadPlus.Properties.Settings.Default.SavePdf;
            
            ProgressBar_Calcolo.Maximum = 100;
            ProgressBar_Calcolo.Value = 0;

            button_Stop.IsEnabled = false;
            
            // With no open result yet, SetButtons puts the window in calculation mode.
            SetButtons();
        }

        private RP_Parser getRP_ParserInstance()
        {
            // Text that GetFullPath rejects becomes empty, which then fails the File.Exists check
            // below and shows the not-found message.
            String myFileIn = "";
            try
            {
                myFileIn = System.IO.Path.GetFullPath(textBox_inFile.Text);
            }
            catch (Exception e)
            {
                myFileIn = "";
            }

            String myFileOut = "";
            try
            {
                myFileOut = System.IO.Path.GetFullPath(textBox_outFile.Text);
            }
            catch (Exception e)
            {
                myFileOut = "";
            }

            if ( !System.IO.File.Exists(myFileIn) ) 
	        {
                MessageBox.Show("Input File not found: " + myFileIn, 
                    "Warning",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
	        }

            // Asks only once per output path; after a Yes, later calls such as the chained Start
            // steps and OnCalcEnd pass without a prompt.
            if ( !m_bAlreadyAskedForOverwrite && System.IO.File.Exists(myFileOut))
	        {
                if (MessageBox.Show("Output file already existing: " + myFileOut + "\nWould you like to continue and overwrite the file?",
                         "Warning",
                         MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return null;
                }
                else
                {
                    m_bAlreadyAskedForOverwrite = true;
                }
            }

            // A path naming an existing folder would otherwise pass the folder check below,
            // because its parent folder exists.
            if ( System.IO.Directory.Exists(myFileOut) )
            {
                MessageBox.Show("The Output file " + myFileOut + " is not actually a file but a folder",
                         "Warning",
                         MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }
            // For an empty or root path the folder name is null or empty, and Directory.Exists
            // then returns false, so the input is rejected; empty text is not passed to
            // GetDirectoryName, which throws on it.
            var folderName = myFileOut == "" ? "" : System.IO.Path.GetDirectoryName(myFileOut);

            if (!System.IO.Directory.Exists(folderName))
            {
                MessageBox.Show("Invalid Output file folder: " + folderName,
                         "Warning",
                         MessageBoxButton.OK, MessageBoxImage.Warning);
                return null;
            }

            if (m_myRoadPlus == null)
            {
               m_myRoadPlus = new RP_Parser();
            }
            
            // The output path and options are copied into the parser on every call, so each step
            // uses the current text box and check box values.
            m_myRoadPlus.RP_setFileOutput(myFileOut);
            m_myRoadPlus.RP_showExcel(checkBox_ShowExcel.IsChecked.GetValueOrDefault());
            m_myRoadPlus.m_savePdf = checkBox_SavePdf.IsChecked.GetValueOrDefault();
            return m_myRoadPlus;
        }
        
        private void TextBox_outFile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This also runs when Button_BrowseOUT_Click assigns the text, which is why that
            // handler sets the flag back to true after the assignment.
            m_bAlreadyAskedForOverwrite = false;

            // Called without an open result, so changing the output path puts the buttons back in
            // calculation mode.
            this.SetButtons();
        }

        private void Button_BrowseIN_Click(object sender, RoutedEventArgs e)
        {
            string myFileIn = textBox_inFile.Text;   

            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            
            // Set filter for file extension and default file extension 
            dlg.DefaultExt = ".xlsx";
            dlg.Filter = "Excel Files (*.xlsx)|*.xlsx";

            // Optional set inital value
            if (!String.IsNullOrEmpty(myFileIn))
            {
                dlg.InitialDirectory = System.IO.Path.GetDirectoryName(myFileIn);
                dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(myFileIn);
            }

            // Display OpenFileDialog by calling ShowDialog method 
            Nullable<bool> result = dlg.ShowDialog();

            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                // Open document 
                myFileIn = dlg.FileName;
                textBox_inFile.Text = dlg.FileName;
            }
            else
            {
                return;
            }

            // suggest an output file
            string myFileOut = System.IO.Path.GetDirectoryName(myFileIn);
            myFileOut += @"\";
            myFileOut += System.IO.Path.GetFileNameWithoutExtension(myFileIn);
            myFileOut += "_OUT";
            myFileOut += System.IO.Path.GetExtension(myFileIn);
            textBox_outFile.Text = myFileOut;
        }

        private void Button_BrowseOUT_Click(object sender, RoutedEventArgs e)
        {
            string myFileOut = textBox_outFile.Text;

                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                // Set filter for file extension and default file extension 
                dlg.DefaultExt = ".xlsx";
                dlg.Filter = "Excel Files (*.xlsx)|*.xlsx";

                // Optional set inital value
                if (!String.IsNullOrEmpty(myFileOut))
                {
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(myFileOut);
                    dlg.FileName = System.IO.Path.GetFileNameWithoutExtension(myFileOut);
                }

                // Display SaveFileDialog by calling ShowDialog method 
                Nullable<bool> result = dlg.ShowDialog();

                // Get the selected file name and display in a TextBox 
                if (result == true)
                {
                    myFileOut = dlg.FileName;
                    textBox_outFile.Text = dlg.FileName;
                    // A file picked in the save dialog counts as consent to overwrite, so
                    // getRP_ParserInstance does not prompt again for this path.
                    m_bAlreadyAskedForOverwrite = true;
                }
                else
                {
                    return;
                }
        }

        private void button_Open_Click(object sender, RoutedEventArgs e)
        {
            
            // The job thread uses the shared parser until it ends, so nothing else may use it.
            if (myCalcThread != null && myCalcThread.IsAlive)
            {
                return;
            }

            RP_Parser myRoadPlus = getRP_ParserInstance();
            if (myRoadPlus == null)
            {
                return;
            }

            // This does not throw here, because getRP_ParserInstance already resolved the same
            // text and confirmed that the file exists.
            String fileNameIn = System.IO.Path.GetFullPath(textBox_inFile.Text);

            textBlock_result.Text = "Opening file: " + fileNameIn;

            var openFileRes = myRoadPlus.RP_openFile(fileNameIn);
            // The open result decides whether the following steps are macro expansion and
            // calculation, or printing a selection.
            SetButtons(openFileRes);
            
            bool ret = openFileRes.Succeeded;
            textBlock_result.Text += $"\n RP_openFile() return {ret}";
        }

        private void button_ExpandMacro_Click(object sender, RoutedEventArgs e)
        {
            // The job thread uses the shared parser until it ends, so nothing else may use it.
            if (myCalcThread != null && myCalcThread.IsAlive)
            {
                return;
            }

            RP_Parser myRoadPlus = getRP_ParserInstance();
            if (myRoadPlus == null)
            {
                return;
            }
            
            textBlock_result.Text += "\n Expanding Macro... ";
            
            bool ret = myRoadPlus.RP_expandMacro();

            textBlock_result.Text += $"\n RP_expandMacro() return {ret}";
        }

        private void button_DoCalcJob_Click(object sender, RoutedEventArgs e)
        {
            
            // The job thread uses the shared parser until it ends, so nothing else may use it.
            if (myCalcThread != null && myCalcThread.IsAlive)
            {
                return;
            }

            RP_Parser myRoadPlus = getRP_ParserInstance();
            if (myRoadPlus == null)
            {
                return;
            }
            
            // The job starts only on a file that the parser reports as opened.
            if (!myRoadPlus.RP_checkOpenedFile().Succeeded)
            {
                return;
            }

            textBlock_result.Text += "\n Calcoli in esecuzione... ";
            SetProgress(0);

            // RP_doJob receives this window as its thread argument.
            myCalcThread = new Thread(new ParameterizedThreadStart(myRoadPlus.RP_doJob));

            // The priority is read from the slider when the job starts; slider moves during the
            // job are applied by slider_priority_ValueChanged.
            int priority = (int) slider_priority.Value;
            myCalcThread.Priority = (ThreadPriority) priority;
           
            myCalcThread.Start(this);
            button_Stop.IsEnabled = true;
        }

        private void button_Start_Click(object sender, RoutedEventArgs e)
        {
            // Checking first means any overwrite question is asked once, here, and the chained
            // steps then pass the same checks without prompting.
            if (getRP_ParserInstance() == null)
            {
                return;
            }

            button_Start.IsEnabled = false;     //avoid multiple clicking on the button
            // A step that fails returns early, but the next step still runs; Do Calc starts
            // nothing unless the file is reported as opened.
            button_Open_Click(sender, e);
            button_ExpandMacro_Click(sender, e);
            button_DoCalcJob_Click(sender, e);
            // With no job started the button is given back here; otherwise OnCalcEnd does it.
            button_Start.IsEnabled = myCalcThread == null;
        }

        public void OnCalcEnd() 
	    {
            // The paths are checked again before saving; if they now fail, for example because the
            // output folder was changed to a bad one, nothing is saved, but the window is still
            // reset below.
            RP_Parser myRoadPlus = getRP_ParserInstance();
            if (myRoadPlus != null)
            {
                myRoadPlus.RP_saveOutput();
            }
            
                        
            // Clearing the reference lets the Start button's null check and the busy guards treat
            // the window as idle.
            myCalcThread = null;

            button_Stop.IsEnabled = false;
            button_Start.IsEnabled = true;
            
            // Sets the bar to full whatever progress was last reported.
            ProgressBar_Calcolo.Value = ProgressBar_Calcolo.Maximum;

            textBlock_result.Text += "\n Calcoli terminati. ";

            String fileNameOut = System.IO.Path.GetFullPath(textBox_outFile.Text);
            textBlock_result.Text += "\n Output File: " + fileNameOut;
            
		}

        public void SetProgress(double value) 
        {
            ProgressBar_Calcolo.Value = value;
		}

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
            // A Yes aborts the running job before the parser is cleaned up; a No cancels the
            // close.
            if (myCalcThread != null && myCalcThread.IsAlive == true)
            {
                if (MessageBox.Show("Calculation is running. Stop calculation and exit?",
                     "Warning",
                      MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
                myCalcThread.Abort();
            }
            
            // Cleanup runs whenever a parser was created, whether or not a job ever ran.
            if (m_myRoadPlus != null)
            {
                m_myRoadPlus.RP_Parser_CleanUp();
            }
            
            // Save settings
            RoadPlus.Properties.Settings.Default.FileIn = textBox_inFile.Text;
            RoadPlus.Properties.Settings.Default.FileOut = textBox_outFile.Text;
            RoadPlus.Properties.Settings.Default.ShowExcel = checkBox_ShowExcel.IsChecked.Value;
            RoadPlus.Properties.Settings.Default.SavePdf = checkBox_SavePdf.IsChecked.Value;
            
            // Stores the values so that the constructor reloads them at the next start.
            RoadPlus.Properties.Settings.Default.Save();
        }

        private void slider_priority_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int priority = (int)e.NewValue;

            // Only a thread in the Running state is updated; otherwise the slider value takes
            // effect when the next job starts.
            if (myCalcThread != null && myCalcThread.ThreadState == System.Threading.ThreadState.Running )
            {
                 myCalcThread.Priority = (ThreadPriority) priority;
            }
        }

        private void button_Stop_Click(object sender, RoutedEventArgs e)
        {
            // The thread reference is not cleared here, so the busy guards depend on IsAlive
            // becoming false after the abort.
            if (myCalcThread != null)
            {
                myCalcThread.Abort();
            }
        }

        private void checkBox_ShowExcel_Checked(object sender, RoutedEventArgs e)
        {
            // With no parser yet the choice is kept anyway, because getRP_ParserInstance reads the
            // check box each time it hands out the parser.
            if (m_myRoadPlus != null)
	        {
                m_myRoadPlus.RP_showExcel(true);
            }
        }

        private void checkBox_ShowExcel_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_myRoadPlus != null)
            {
                m_myRoadPlus.RP_showExcel(false);
            }
        }

        private void button_Download_RP_xlsx_Click(object sender, RoutedEventArgs e)
        {
            var targetUrl = @"https://www.sydarel.it/?idC=61909";

            // On the .NET Framework, Process.Start with a web address hands it to the shell, which
            // opens it in the default browser.
            Process.Start(targetUrl);
        }

        /// <summary>
        /// A successful open of a file that is not an input file switches to print mode, which
        /// disables macro expansion and renames Do Calc to Print Selected; a null, failed or
        /// input-file result gives calculation mode.
        /// </summary>
        void SetButtons(OpenFileResult openFileResult = null)
        {
            if (openFileResult is null || !openFileResult.Succeeded || openFileResult.IsAnInputFile)
            {
                button_ExpandMacro.IsEnabled = true;
                button_DoCalcJob.Content = "Do Calc";
            }
            else
            {
                button_ExpandMacro.IsEnabled = false;
                button_DoCalcJob.Content = "Print Selected";
            }
            
        }
    }

}
