/*
 * Fetches the items of two SharePoint lists in one asynchronous batch, then on the UI thread turns
 * the "News" items into banner entries, adds up to five numbered buttons, shows the first entry
 * and starts a three-second timer that rotates through the entries with a slide-in animation. A
 * numbered button shows its entry at once and stops the rotation. The play toggle shows the video,
 * stops the rotation and starts a one-second timer that keeps the slider in step with playback;
 * the end of the media restores the image and restarts the rotation. The entry list and the
 * current index are shared between the initial display and the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.IO;
using System.Windows.Printing;
using System.Windows.Browser;
using System.Collections.Generic;
using Microsoft.SharePoint.Client;
namespace SL.Banner.Rotator
{
    public partial class BannerGallery : UserControl
    {
        string errorMessage;
        /// <summary>
        /// Index of the entry to show on the next tick; DisplayVideoAds and Tick both advance it.
        /// </summary>
        int currentImageIndex = 0;
        int imgSlide = 0;
        List<BannerImage> bannerImages;
        /// <summary>
        /// Rotation timer; stays null until StartCyclingBannerAds runs, which happens only when at
        /// least one entry exists.
        /// </summary>
        public DispatcherTimer timer;
        /// <summary>
        /// Playback-position timer; created by StartTimer on each press of play, so it is null
        /// before the first play.
        /// </summary>
        public DispatcherTimer posMediaTimer;
        /// <summary>
        /// Filled by the same ExecuteQueryAsync as the video collection, so both can be read only
        /// after that batch succeeds.
        /// </summary>
        private ListItemCollection adsListItemCollection;
        private List adsList;
        private List<BannerImage> bannerVideos;
        private ListItemCollection adsVideoItemCollection;
        private List adsVideoList;

        /// <summary>
        /// Parameterless delegate used to post work from the query callbacks to the UI dispatcher.
        /// </summary>
        private delegate void UpdateUIMethod();

        public BannerGallery()
        {
            // Required to initialize variables
            InitializeComponent();

            // Only starts the asynchronous load; the constructor returns before any data arrives,
            // and the display is built later in DisplayAds.
            LoadImages();
        }
        private void LoadVideos(ClientContext clientContext)
        {
            // GetByTitle only builds a client-side reference; nothing is fetched until
            // ExecuteQueryAsync runs in LoadImages.
            adsVideoList = clientContext.Web.Lists.GetByTitle("News");

            CamlQuery camlQuery = new CamlQuery();
            // An empty View element applies no filter, so the query asks for the list's items
            // without conditions.
            camlQuery.ViewXml = "<View></View>";

            adsVideoItemCollection = adsVideoList.GetItems(camlQuery);

            // Load all the ListItems from the News list
            clientContext.Load(adsVideoItemCollection);

            // Queued on the caller's context, so the loads ride in the same batch as the
            // NewsLibrary query.
            clientContext.Load(adsVideoList);
        }



        /// <summary>
        /// Posts DisplayVideoAds to the UI thread, since the query callback may arrive off that
        /// thread.
        /// </summary>
        private void onVideoQuerySucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            UpdateUIMethod updateUI = new UpdateUIMethod(DisplayVideoAds);
            this.Dispatcher.BeginInvoke(updateUI);
        }
        private void DisplayVideoAds()
        {
            // Rebuilt from scratch on each call, in the collection's order, which fixes the order
            // of rotation and the button numbering.
            bannerVideos = new List<BannerImage>();
            foreach (ListItem videoItem in adsVideoItemCollection)
            {
                BannerImage addNews = new BannerImage();
                addNews.VideoUrl = Convert.ToString(videoItem["VideoURL"]);
                addNews.ShortDescription = Convert.ToString(videoItem["ShortDescription"]);
                addNews.DetailedDescription = Convert.ToString(videoItem["DetailedDescription"]);
                addNews.Title = Convert.ToString(videoItem["Title"]);
                // Link to the detail page built from the item id, e.g. Id 7 gives
                // "../Lists/News/NewsDetail.aspx?ID=7"; lnkReadMore_Click passes it to the page.
                addNews.ReadMoreUrl = "../Lists/News/NewsDetail.aspx?ID="+videoItem.Id;
                addNews.Url = Convert.ToString(videoItem["PreViewImageUrl"]);
                bannerVideos.Add(addNews);
            }

            
            this.bannerNews.Play();
            this.bannerNews.Pause();

           
            // An empty News list leaves nothing to show.
            if (bannerVideos.Count == 0) return;
            // Shows entry 0 at once and then advances the index, so the first tick shows entry 1;
            // with one entry the index becomes 1 and Tick wraps it back to 0.
            CurrentVideo(currentImageIndex);

            currentImageIndex++;
        }
        private void onQueryVideoFailed(object sender, ClientRequestFailedEventArgs args)
        {
            // Stored in a field because the posted DisplayError takes no arguments.
            errorMessage = args.Message;
            UpdateUIMethod eUI = new UpdateUIMethod(DisplayError);
            this.Dispatcher.BeginInvoke(eUI);
        }
        private void LoadImages()
        {
            // Relies on ApplicationContext having been initialized with the page's parameters
            // before this control is created.
            ClientContext clientContext = new ClientContext(Microsoft.SharePoint.Client.ApplicationContext.Current.Url);
            adsList = clientContext.Web.Lists.GetByTitle("NewsLibrary");

            CamlQuery camlQuery = new CamlQuery();
            camlQuery.ViewXml = "<View></View>";
            // Must come before ExecuteQueryAsync below so that one server round trip fetches both
            // lists.
            LoadVideos(clientContext);
            adsListItemCollection = adsList.GetItems(camlQuery);

            // Load all the ListItems from the NewsLibrary list
            clientContext.Load(adsListItemCollection);

            // Execute the query on the server
            clientContext.ExecuteQueryAsync(
                    new ClientRequestSucceededEventHandler(onQuerySucceeded),
                    new ClientRequestFailedEventHandler(onQueryFailed));
            

        }

        /// <summary>
        /// Posts DisplayAds to the UI thread; both collections are loaded at this point.
        /// </summary>
        private void onQuerySucceeded(object sender, ClientRequestSucceededEventArgs args)
        {
            UpdateUIMethod updateUI = new UpdateUIMethod(DisplayAds);

            this.Dispatcher.BeginInvoke(updateUI);
        }
       
        private void onQueryFailed(object sender, ClientRequestFailedEventArgs args)
        {
            errorMessage = args.Message;
            UpdateUIMethod eUI = new UpdateUIMethod(DisplayError);
            this.Dispatcher.BeginInvoke(eUI);
        }
        private void DisplayAds()
        {
          
            bannerImages = new List<BannerImage>();
            foreach (ListItem ads in adsListItemCollection)
            {
                BannerImage adImage = new BannerImage();
                // Each image entry's address is a fixed library path plus the item's file name.
                adImage.Url = "http://intranet.example/NewsLibrary/" + ads["FileLeafRef"].ToString();
                
                bannerImages.Add(adImage);
            }

           // Banner tabs
            int count = adsVideoItemCollection.Count;
            // Caps the buttons at five: 8 news items give buttons 1 to 5, 3 items give buttons 1
            // to 3.
            if (count >= 5) {
                count = 5;
            }
            // Labels are 1-based; Tick and Button_Click convert between a label and an index by
            // adding or subtracting one.
            for (int i = 1; i <= count; i++) {
                Button button = new Button();
                button.Content = i.ToString();
                button.Height = 25;
                button.Width = 25;
                button.Click += new RoutedEventHandler(this.Button_Click);
                Application currentApp = Application.Current;
                button.Style = (Style)currentApp.Resources["RoundedBtn"];
                this.videoButtons.Children.Add(button);
            }
            // Builds the entries and shows the first one here, on the UI thread, after the buttons
            // exist.
            DisplayVideoAds();
            // Rotation starts only when there is something to rotate.
            if (bannerVideos.Count > 0) StartCyclingBannerAds();

        }

        private void DisplayError()
        {
            HtmlPage.Window.Alert(errorMessage);
        }
        private void StartCyclingBannerAds()
        {
            timer = new DispatcherTimer();
            // 3000 ms between entries; once this timer exists, SlideImageEffect also uses it as
            // the slide duration.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 3000);
            timer.Tick += new EventHandler(Tick);

            timer.Start();
        }

        private void StopCyclingBannerAds()
        {
            timer.Stop();
        }
        /// <summary>
        /// Shows one entry with the slide animation; currentImageIndex must be a valid index into
        /// bannerVideos.
        /// </summary>
        public void CurrentVideo(int currentImageIndex)
        {
            // Get the Current Ad from the Ad List
            BannerImage currentAd = bannerVideos[currentImageIndex];

            // Set the Ads Source and Navigate Url to Ads Values
         
            bannerImage.Source = new BitmapImage(new Uri(currentAd.Url, UriKind.RelativeOrAbsolute));
            // An entry without a video URL clears the media source instead of building a Uri from
            // an empty string.
            bannerNews.Source = string.IsNullOrEmpty(currentAd.VideoUrl) ? null : new Uri(currentAd.VideoUrl);
            lnkReadMore.Tag = currentAd.ReadMoreUrl;
            lnkReadMore.Cursor = System.Windows.Input.Cursors.Hand;
            // A OneTime binding with an empty path uses the string itself as the value, so the
            // text is set once and never updated.
            Binding bs = new Binding();
            bs.Mode = BindingMode.OneTime;
            bs.Path = new PropertyPath("");
            bs.Source = currentAd.ShortDescription;
            this.lblShortDescription.SetBinding(TextBlock.TextProperty, bs);
            Binding tx = new Binding();
            tx.Mode = BindingMode.OneTime;
            tx.Path = new PropertyPath("");
            tx.Source = currentAd.Title;
            this.lblTitle.SetBinding(TextBlock.TextProperty, tx);
           
            //start the animation for each item.
            SlideImageEffect(PanelHost, imgSlide).Begin();
        }
        /// <summary>
        /// Same display steps as CurrentVideo but without the slide; used when a button is clicked.
        /// </summary>
        public void CurrentVideoWithoutAnimation(int currentImageIndex)
        {
            // Get the Current Ad from the Ad List
            BannerImage currentAd = bannerVideos[currentImageIndex];

            // Set the Ads Source and Navigate Url to Ads Values

            bannerImage.Source = new BitmapImage(new Uri(currentAd.Url, UriKind.RelativeOrAbsolute));
            bannerNews.Source = string.IsNullOrEmpty(currentAd.VideoUrl) ? null : new Uri(currentAd.VideoUrl);
            lnkReadMore.Tag = currentAd.ReadMoreUrl;
            lnkReadMore.Cursor = System.Windows.Input.Cursors.Hand;
            Binding bs = new Binding();
            bs.Mode = BindingMode.OneTime;
            bs.Path = new PropertyPath("");
            bs.Source = currentAd.ShortDescription;
            this.lblShortDescription.SetBinding(TextBlock.TextProperty, bs);
            Binding tx = new Binding();
            tx.Mode = BindingMode.OneTime;
            tx.Path = new PropertyPath("");
            tx.Source = currentAd.Title;
            this.lblTitle.SetBinding(TextBlock.TextProperty, tx);
           
        }

        /// <summary>
        /// Allows the Ad to Tick like a clock, changing the Banner Image
        /// every time each tick event is fired.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tick(object sender, EventArgs e)
        {
            // Each tick returns to the image view, hiding any video that was showing.
            bannerNews.Visibility = Visibility.Collapsed;
            bannerImage.Visibility = Visibility.Visible;
            // With the slider's ValueChanged handler attached, this reset also seeks the media
            // back to position 0.
            sliderScrubber.Value = 0;
            // Catches an index left one past the end, e.g. the initial display moving it to 1 with
            // a single entry.
            if (currentImageIndex >= bannerVideos.Count)
            {
                currentImageIndex = 0;
            }
            // Show the current item.
            CurrentVideo(currentImageIndex);
            Application currentApp = Application.Current;
            //switch the active button mark.
            foreach (UIElement element in videoButtons.Children)
            {
                Button button = element as Button;
                // Marks the button whose label is index plus one, e.g. index 2 activates button
                // "3"; for index 5 and above no button matches and all stay plain.
                if (Convert.ToString(button.Content) == Convert.ToString(currentImageIndex + 1))
                {
                    button.Style = (Style)currentApp.Resources["RoundedBtnActive"];
                }
                else
                {
                    button.Style = (Style)currentApp.Resources["RoundedBtn"];
                }
            }
            // Advances with wraparound: with 4 entries, index 3 goes back to 0.
            if (currentImageIndex < bannerVideos.Count - 1)
            {
                currentImageIndex++;
            } else {
                currentImageIndex = 0;
            }
        }
        /// <summary>
        /// Shows the item whose number is on the clicked button
        /// and stops cycling through the items.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Also seeks the media to 0, through the slider's ValueChanged handler.
            sliderScrubber.Value = 0;
            // Get the clicked button
            Button currentbutton = (Button)sender;
            Application currentApp = Application.Current;
            ////change all the buttons'style/
            foreach (UIElement element in videoButtons.Children)
            {
                Button button = element as Button;
                // The chained assignment gives every button, the clicked one included, the plain
                // style before the clicked one gets the active style below.
                currentbutton.Style = button.Style = (Style)currentApp.Resources["RoundedBtn"];
            }
            currentbutton.Style = (Style)currentApp.Resources["RoundedBtnActive"];

            // Turns the label back into an index: button "3" gives index 2.
            int index = Convert.ToInt32((currentbutton.Content).ToString()) - 1;
            bannerImage.Visibility = Visibility.Visible;
            bannerNews.Visibility = Visibility.Collapsed;
            
            CurrentVideoWithoutAnimation(index);
           
            // Rotation stays stopped until bannerNews_MediaEnded starts the timer again.
            StopCyclingBannerAds();
            
        }
        /// <summary>
        /// 创建轮播面板从右向左滑入的动画
        /// </summary>
        /// <param name="controlToAnimate"></param>
        /// <param name="positionToMove"></param>
        /// <returns></returns>
        public Storyboard SlideImageEffect(UIElement controlToAnimate, double positionToMove)
        {
            //Create the animation to move the control.
            DoubleAnimation doubleAnimation = new DoubleAnimation();

            //Determine how long the animation will last.
            if (timer != null) doubleAnimation.Duration = timer.Interval;
            else                              doubleAnimation.Duration = TimeSpan.FromSeconds(1);//每次动画持续1s钟
            //Create a StoryBoard to apply the animation.
            Storyboard sb = new Storyboard();

            //Determine how long the StoryBoard will run.
            if (timer != null) sb.Duration = timer.Interval;
            else sb.Duration = TimeSpan.FromSeconds(1);
            //Add the animation to the StoryBoard.
            sb.Children.Add(doubleAnimation);

            //******
            //Add starting and ending points for the animation
            //******
            //From and To refer to the point to start and end the animations.
            doubleAnimation.From = 560;
            // Slides the panel from X 560 to 0, i.e. in from the right; it lasts the timer
            // interval (3 s) when the timer exists, else 1 s, so the very first slide, shown
            // before the timer is created, takes 1 s.
            doubleAnimation.To = 0;

            //********
            //Set the property to animate.
            //********
            //Set the storyboard target as the control to animate and set its target property
            //to the X offset of its TranslateTransform.
            Storyboard.SetTarget(doubleAnimation, controlToAnimate);
            // This path resolves only if the target's RenderTransform is a TranslateTransform.
            Storyboard.SetTargetProperty(doubleAnimation,
                new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.X)"));

            // Returned unstarted; the caller must call Begin.
            return sb;
        }
        /// <summary>
        /// Undoes what the play toggle set up: image visible, position timer stopped, play label
        /// restored and rotation resumed; it needs posMediaTimer and timer to have been created.
        /// </summary>
        private void bannerNews_MediaEnded(object sender, RoutedEventArgs e)
        {
            bannerImage.Visibility = Visibility.Visible;
            bannerNews.Visibility = Visibility.Collapsed;
            posMediaTimer.Stop();
            btnPlayPause.Content = ">>";
            timer.Start();
        }

        private void lnkReadMore_Click(object sender, RoutedEventArgs e)
        {
            
            // Tag holds the entry's detail link once CurrentVideo has run; before that it is null
            // and nothing happens.
            if (lnkReadMore != null && lnkReadMore.Tag != null)
            {
                // Calls a script function by name on the hosting page, which must define it,
                // passing the relative detail link.
                HtmlPage.Window.Invoke("portal_openModalDialog", new string[] { lnkReadMore.Tag.ToString() });
                
            }
        }

        private void bannerNews_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
           
            // A right click toggles between playing and stopping the video.
            if (bannerNews.CurrentState == MediaElementState.Stopped)
            {
                bannerNews.Play();
            }
            else
            {
                bannerNews.Stop();
            }

        }

        private void bannerNews_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void myPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            // Dims the panel while the pointer is outside it and restores full opacity on entry
            // below.
            myPanel.Opacity = 0.25;
        }

        private void myPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            myPanel.Opacity = 1.0;
        }

        private void btnPlayPause_Click(object sender, RoutedEventArgs e)
        {

            DefaultPlayPauseSettings();
        }


        private void DefaultPlayPauseSettings()
        {
            // IsChecked is a nullable bool: true plays, false pauses and stops the position timer,
            // and null only pauses.
            if (btnPlayPause.IsChecked == true)
            {
                bannerNews.Visibility = Visibility.Visible;
                bannerImage.Visibility = Visibility.Collapsed;

                bannerNews.Play();
                // Stops the rotation while the video plays; MediaEnded starts it again.
                if (timer != null) StopCyclingBannerAds();
                // Creates a new position timer on each press of play, replacing the reference to
                // any earlier one.
                StartTimer();
                btnPlayPause.Content = "||";

            }
            else if (btnPlayPause.IsChecked == false)
            {
                bannerNews.Pause();
                btnPlayPause.Content = ">>";
                // Depends on posMediaTimer having been created by an earlier play.
                posMediaTimer.Stop();
            }
            else
            {
                bannerNews.Pause();
                btnPlayPause.Content = ">>";
            }
        }

        private void bannerNews_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The slider works in milliseconds, like SeekToMediaPosition and Each_Tick; a
            // 90-second clip gives a Maximum of 90000.
            sliderScrubber.Maximum = bannerNews.NaturalDuration.TimeSpan.TotalMilliseconds;
        }
        /// <summary>
        /// Fires on slider changes; Each_Tick detaches it while it shows the progress, so only
        /// the user's moves and the resets to 0 set Position.
        /// </summary>
        private void SeekToMediaPosition(object sender, RoutedPropertyChangedEventArgs<double> args)
        {
            // The cast drops the fraction: a slider value of 1234.7 seeks to 1234 ms.
            int SliderValue = (int)sliderScrubber.Value;
            // Overloaded constructor takes the arguments days, hours, minutes, seconds, milliseconds.
            // Create a TimeSpan with miliseconds equal to the slider value.
            TimeSpan ts = new TimeSpan(0, 0, 0, 0, SliderValue);
            bannerNews.Position = ts;
        }

        private void InitializePropertyValues()
        {

        }
    

        public void StartTimer()
        {
            posMediaTimer = new DispatcherTimer();
            // Updates the slider once per second.
            posMediaTimer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            posMediaTimer.Tick += new EventHandler(Each_Tick);

            posMediaTimer.Start();
        }
        public void Each_Tick(object sender, EventArgs e)
        {
            // Detaching first keeps this progress update from being handled as a user seek that
            // would set Position again each second.
            sliderScrubber.ValueChanged -= SeekToMediaPosition;
            sliderScrubber.Value = bannerNews.Position.TotalMilliseconds;
            sliderScrubber.ValueChanged += SeekToMediaPosition;
        }
    }
}
