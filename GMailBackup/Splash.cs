using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GMailBackup.Properties;

namespace GMailBackup
{
    /// <summary>
    ///Name          : Splash
    ///Type          : Class
    ///Description   : This is the splash screen for gmail apps backup software.
    ///Logic         :This screen will display when the software will open.
    /// </summary>
    public class Splash : Form
    {
        private System.Windows.Forms.Timer t = new Timer();
        /// <summary>
        /// Flag to fade the splash screen on form load.
        /// </summary>
        bool fadeIn = true;
        /// <summary>
        /// Flag to close the splash screen.
        /// </summary>
        bool fadeOut = false;
        /// <summary>
        /// Define a log4net instance to log all the information for this class.
        /// </summary>
        public log4net.ILog m_objLogFile = log4net.LogManager.GetLogger(" class");

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Enlist Name		:Splash()
        /// Parameters	    :-
        /// Out	            :-
        /// Description	    :Constructor to create object of this class.
        /// </summary>
        /// <example>object=new  Splash()</example>
        public Splash()
        {
            // Designer setup must run first; the calls below override its opacity and image.
            InitializeComponent();
            ExtraFormSettings();
            SetAndStartTimer();
        }

        /// <summary>
        /// Enlist Name		:Splash()
        /// Parameters	    :-
        /// Out	            :-
        /// Description	    :Constructor to create object of this class.
        /// </summary>
        /// <example>object=new  Splash()</example>
        public Splash(bool p_flagIsSinleUser)
        {
            InitializeComponent();
            // ExtraFormSettings runs after this and sets the background image again.
            this.BackgroundImage = Resources.splash_google_apps_backup;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(349, 180);
            ExtraFormSettings(p_flagIsSinleUser);
            SetAndStartTimer();
        }

        /// <summary>
        /// Enlist Name		:ExtraFormSettings
        /// Parameters	    :bool p_flagIsSinleUser
        /// Out	            :-
        /// Description	    :This method is used to define extra settings for the scrren.
        /// </summary>
        /// <example>ExtraFormSettings()</example>
        private void ExtraFormSettings(bool p_flagIsSinleUser)
        {
            try
            {
                FormBorderStyle = FormBorderStyle.None;
                // The fade-in starts from half opacity, and t_Tick raises it from here.
                base.Opacity = 0.5;
                this.BackgroundImage = Resources.splash_gmail_backup;
            }
            catch (Exception x_objException)
            {
                m_objLogFile.Error("InSide SplashScreen : ExtraFormSettings" + x_objException.Message + x_objException.StackTrace);
            }
        }

        /// <summary>
        /// Enlist Name		:SetAndStartTimer
        /// Parameters	    :
        /// Out	            :void
        /// Description	    :This method is used for set the timer to 20 milisec and the start the timer with
        ///                   tick define
        /// </summary>
        /// <example>SetAndStartTimer()</example>
        private void SetAndStartTimer()
        {
            try
            {
                // At 20 ms per tick and 0.02 per step, fading in from 0.5 takes about 25 ticks
                // (0.5 s). Fading out from 1 takes about 50 ticks (1 s).
                t.Interval = 20;
                // This is a Windows Forms timer, so Tick runs on the UI thread and can set Opacity
                // directly. Each call adds another handler, so this runs once per instance.
                t.Tick += new System.EventHandler(t_Tick);
                t.Start();
            }
            catch (Exception x_objException)
            {
                m_objLogFile.Error("InSide SplashScreen : SetAndStartTimer" + x_objException.Message + x_objException.StackTrace);
            }
        }

        /// <summary>
        /// Enlist Name		:ExtraFormSettings
        /// Parameters	    :
        /// Out	             :void
        /// Description	     :This method is used define the extra settings for the form.
        /// </summary>
        /// <example>ExtraFormSettings()</example>
        private void ExtraFormSettings()
        {
            try
            {
                FormBorderStyle = FormBorderStyle.None;
                base.Opacity = 0.5;
                this.BackgroundImage = Resources.splash_google_apps_backup1;
            }
            catch (Exception x_objException)
            {
                m_objLogFile.Error("InSide SplashScreen : ExtraFormSettings" + x_objException.Message + x_objException.StackTrace);
            }
        }

        /// <summary>
        /// Enlist Name		:t_Tick
        /// Parameters	    :object sender,EventArgs e
        /// Out	            :-
        /// Description	    :This method is used to set the tick behaviour.
        /// </summary>
        /// <example>t_Tick()</example>
        private void t_Tick(object sender, EventArgs e)
        {
            try
            {
                // The two flags form three states in order: fade in, fade out, then done.
                if (fadeIn)
                {
                    if (base.Opacity < 1)
                    {
                        this.Opacity += 0.02;
                    }
                    else
                    {
                        fadeIn = false;
                        fadeOut = true;
                    }
                }
                else if (fadeOut)
                {
                    if (base.Opacity > 0)
                    {
                        this.Opacity -= 0.02;
                    }
                    else
                    {
                        fadeOut = false;
                    }
                }
                // Checked after the step so the form closes on the same tick the fade-out ends.
                if (!fadeIn && !fadeOut)
                {
                    // Stop before Close so no further tick reaches a closing form.
                    t.Stop();
                    this.Close();
                }
            }
            catch (Exception x_objException)
            {
                // Errors are only logged. An exception before Stop leaves the timer running, so
                // the next tick tries again.
                m_objLogFile.Error("InSide SplashScreen : t_Tick" + x_objException.Message + x_objException.StackTrace);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components stays null unless set elsewhere, and then the check skips it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = Resources.splash_google_apps_backup1;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(349, 180);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Splash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Splash";
            this.ResumeLayout(false);
        }
    }//End of class Splash
}//End of namespace GMailBackup
