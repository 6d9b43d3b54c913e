/*
 * Holds the shared state of a sign-in and sign-up flow as properties. That state covers account
 * fields, team and entity-role identifiers, session and link data, branding image flags, agreement
 * texts, error messages and theme colors. Most properties store through the base class's
 * SetProperty, while identifiers, session values and link parameters are plain auto-properties.
 * The constructor and SetUIElementsForTeam assign the same six colors, and SetUIElementsForTeam
 * also fills the two sign-in agreement texts. IsLoggedIn drives SignInOutText and ShowSignInForm,
 * TeamIsSet looks at two name fields, and ToString writes the whole object out as JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace EvriTo.ViewModels
{
    public class TELMELINAppViewModel: BaseViewModel
    {
        public TELMELINAppViewModel()
        {
            // Gives the central sign-in/sign-up area its starting width of 300; nothing else in
            // this class assigns it.
            SignInUpFlow_CentralWidth = 300;

            // These six color assignments match the first six in SetUIElementsForTeam, so changing
            // a value here without changing it there makes the starting theme differ from the one
            // that method applies.
            Selected_TextColor = Color.FromHex("#009CDE");
            NotSelected_TextColor = Color.Black;
            Default_TextColor = Color.Black;
            Selected_BarColor = Color.FromHex("#2F87D3");

            ButtonBackgroundColor = Color.FromHex("#FAA61A");
            ButtonTextColor = Color.White;
        }

        #region NotifyStuff

        
        /// <summary>
        /// Starts as an empty string, as the terms/privacy URL below does, while the other string
        /// fields in this class start null.
        /// </summary>
        string telmelinWebAppURL = "";
        public string TELMELINWebAppURL
        {
            get { return telmelinWebAppURL; }
            set { SetProperty(ref telmelinWebAppURL, value); }
        }

        string telmelin_TOU_Privacy_URL = "";
        public string TELMELIN_TOU_Privacy_URL
        {
            get { return telmelin_TOU_Privacy_URL; }
            set { SetProperty(ref telmelin_TOU_Privacy_URL, value); }
        }

        string userName;
        public string UserName
        {
            get { return userName; }
            set { SetProperty(ref userName, value); }
        }

        bool isLoggedIn;
        public bool IsLoggedIn
        {
            get { return isLoggedIn; }
            set
            {
                SetProperty(ref isLoggedIn, value);
                // The label follows the value just stored: true gives "Sign Out" and false gives
                // "Sign In".
                SignInOutText = isLoggedIn ? "Sign Out" : "Sign In";
                // Runs on every assignment whatever the value, so setting IsLoggedIn to false as
                // well as to true leaves ShowSignInForm true.
                ShowSignInForm = true;
            }
        }

        bool showSignInForm;
        public bool ShowSignInForm
        {
            get { return showSignInForm; }
            set { SetProperty(ref showSignInForm, value); }
        }

        string signInOutText;
        public string SignInOutText
        {
            get { return signInOutText; }
            set { SetProperty(ref signInOutText, value); }
        }

        string email;
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        string forgotPasswordEmail;
        public string ForgotPasswordEmail
        {
            get { return forgotPasswordEmail; }
            set { SetProperty(ref forgotPasswordEmail, value); }
        }


        string password;
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }

        string phone;
        public string Phone
        {
            get { return phone; }
            set { SetProperty(ref phone, value); }
        }

        bool phoneNumberRequired;
        public bool PhoneNumberRequired
        {
            get { return phoneNumberRequired; }
            set { SetProperty(ref phoneNumberRequired, value); }
        }

        /// <summary>
        /// Nullable, so it has three states: null until assigned, then true or false. Readers must
        /// treat null apart from false.
        /// </summary>
        bool? registrationRequired = null;
        public bool? RegistrationRequired
        {
            get { return registrationRequired; }
            set { SetProperty(ref registrationRequired, value); }
        }

        string vipCode;
        public string VipCode
        {
            get { return vipCode; }
            set { SetProperty(ref vipCode, value); }
        }


        bool askForVipCode;
        public bool AskForVipCode
        {
            get { return askForVipCode; }
            set { SetProperty(ref askForVipCode, value); }
        }

        /// <summary>
        /// VipCodeId, TeamId and the other long, Guid and DateTime auto-properties below do not go
        /// through SetProperty, unlike the backed properties around them.
        /// </summary>
        public long VipCodeId { get; set; }

        public long TeamId { get; set; }

        /// <summary>
        /// Null until assigned. With Newtonsoft's default naming, ToString emits it under this
        /// lowercase name.
        /// </summary>
        public DateTime? firstLogin { get; set; } = null;

        string loanOfficerFirstName;
        public string LoanOfficerFirstName
        {
            get { return loanOfficerFirstName; }
            set { SetProperty(ref loanOfficerFirstName, value);
            }
        }

        string loanOfficerLastName;
        public string LoanOfficerLastName
        {
            get { return loanOfficerLastName; }
            set { SetProperty(ref loanOfficerLastName, value); }
        }

        /// <summary>
        /// The affinity names are plain auto-properties, unlike the loan officer and agent names
        /// beside them, and TeamIsSet does not read them.
        /// </summary>
        public string AffinityFirstName { get; set; }

        public string AffinityLastName { get; set; }

        string firstName;
        public string FirstName
        {
            get { return firstName; }
            set { SetProperty(ref firstName, value); }
        }

        string lastName;
        public string LastName
        {
            get { return lastName; }
            set { SetProperty(ref lastName, value); }
        }

        string realEstateAgentFirstName;
        public string RealEstateAgentFirstName
        {
            get { return realEstateAgentFirstName; }
            set { SetProperty(ref realEstateAgentFirstName, value); }
        }

        string realEstateAgentLastName;
        public string RealEstateAgentLastName
        {
            get { return realEstateAgentLastName; }
            set { SetProperty(ref realEstateAgentLastName, value);
            }
        }

        bool teamPassedIsCompatible;
        public bool TeamPassedIsCompatible
        {
            get { return teamPassedIsCompatible; }
            set { SetProperty(ref teamPassedIsCompatible, value); }
        }

        public bool UserCameFromVipCode { get; set; }

        public long UserEntityRoleId { get; set; }

        /// <summary>
        /// TeamIds starts null rather than as an empty list, so code that reads it must check for
        /// null before iterating; it is set independently of MultipleTeamsFound.
        /// </summary>
        public bool MultipleTeamsFound { get; set; } = false;
        public List<long> TeamIds { get; set; } = null;

        public long LoanOfficerEntityRoleId { get; set; }

        public long AffinityEntityRoleId { get; set; }

        public long RealEstateAgentEntityRoleId { get; set; }

        public Guid EntityRoleGuid { get; set; }

        public string ListingID { get; set; } = null;

        public string ShareAppId { get; set; } = null;

        /// <summary>
        /// The session GUID and last-interaction time start null, as SessionStartedDate does by
        /// default as a nullable DateTime.
        /// </summary>
        public Guid? SessionGuid { get; set; } = null;
        public DateTime? SessionLastInteraction { get; set; } = null;

        /// <summary>
        /// Both coordinates default to 0 when never assigned, so a stored 0 cannot be told apart
        /// from an unset value by the value alone.
        /// </summary>
        public decimal Latitude { get; set; }
        public decimal Longitude { get; set; }

        public DateTime? SessionStartedDate { get; set; }

        public string NonBranchLink { get; set; } = null;

        public string SmartLinkAlias { get; set; } = null;

        public Guid? UserAppGUID { get; set; } = null;

        /// <summary>
        /// IsCreatingSession, ApplicationInstallActivityDone and IsAppUpdated start false, and
        /// nothing in this class reads or changes them.
        /// </summary>
        public bool IsCreatingSession { get; set; } = false;

        public bool ApplicationInstallActivityDone { get; set; } = false;

        public string TeamIdFromBranch { get; set; } = null;

        public bool IsAppUpdated { get; set; } = false;

        /// <summary>
        /// Starts null, so readers must test for null before looking up keys.
        /// </summary>
        public Dictionary<string, string> branchIOParameters { get; set; } = null;

        /// <summary>
        /// Each of the three branding image strings has its own Show flag below. Assigning an image
        /// does not change its flag, so both must be set for the image to count as shown.
        /// </summary>
        string firstBrandingImage;
        public string FirstBrandingImage
        {
            get { return firstBrandingImage; }
            set { SetProperty(ref firstBrandingImage, value); }
        }

        string secondBrandingImage;
        public string SecondBrandingImage
        {
            get { return secondBrandingImage; }
            set { SetProperty(ref secondBrandingImage, value); }
        }

        string thirdBrandingImage;
        public string ThirdBrandingImage
        {
            get { return thirdBrandingImage; }
            set { SetProperty(ref thirdBrandingImage, value); }
        }

        bool showFirstBrandingImage;
        public bool ShowFirstBrandingImage
        {
            get { return showFirstBrandingImage; }
            set { SetProperty(ref showFirstBrandingImage, value); }
        }

        bool showSecondBrandingImage;
        public bool ShowSecondBrandingImage
        {
            get { return showSecondBrandingImage; }
            set { SetProperty(ref showSecondBrandingImage, value); }
        }

        bool showThirdBrandingImage;
        public bool ShowThirdBrandingImage
        {
            get { return showThirdBrandingImage; }
            set { SetProperty(ref showThirdBrandingImage, value); }
        }

        bool showSyveNexLoadingImage;
        public bool ShowSyveNexLoadingImage
        {
            get { return showSyveNexLoadingImage; }
            set { SetProperty(ref showSyveNexLoadingImage, value); }
        }

        /// <summary>
        /// The two agreement texts stay null until SetUIElementsForTeam assigns them.
        /// </summary>
        string signIn_TOU_UA1;
        public string SignIn_TOU_UA1
        {
            get { return signIn_TOU_UA1; }
            set { SetProperty(ref signIn_TOU_UA1, value); }
        }

        string signIn_TOU_UA2;
        public string SignIn_TOU_UA2
        {
            get { return signIn_TOU_UA2; }
            set { SetProperty(ref signIn_TOU_UA2, value); }
        }

        string termsOfUse;
        public string TermsOfUse
        {
            get { return termsOfUse; }
            set { SetProperty(ref termsOfUse, value); }
        }

        string privacyPolicy;
        public string PrivacyPolicy
        {
            get { return privacyPolicy; }
            set { SetProperty(ref privacyPolicy, value); }
        }

        string userAgreement;
        public string UserAgreement
        {
            get { return userAgreement; }
            set { SetProperty(ref userAgreement, value); }
        }

        bool userCameFromSmartLink;
        public bool UserCameFromSmartLink
        {
            get { return userCameFromSmartLink; }
            set { SetProperty(ref userCameFromSmartLink, value); }
        }

        string smartLinkId;
        public string SmartLinkId
        {
            get { return smartLinkId; }
            set { SetProperty(ref smartLinkId, value); }
        }

        #endregion

        #region Methods
        public bool TeamIsSet() 
        {
            // True only when both first names are non-null and non-empty; last names and
            // identifiers are not checked. For example, LoanOfficerFirstName "A" with
            // RealEstateAgentFirstName null or "" returns false.
            return !string.IsNullOrEmpty(LoanOfficerFirstName) && !string.IsNullOrEmpty(RealEstateAgentFirstName);
        }

        public void SetUIElementsForTeam() 
        {
            // Repeats the constructor's color values, so calling this after any color has changed
            // restores the starting theme.
            Selected_TextColor = Color.FromHex("#009CDE");
            NotSelected_TextColor = Color.Black;
            Default_TextColor = Color.Black;
            Selected_BarColor = Color.FromHex("#2F87D3");

            ButtonBackgroundColor = Color.FromHex("#FAA61A");
            ButtonTextColor = Color.White;

            // These are the only values this class assigns to the two agreement texts.
            SignIn_TOU_UA1 = "In creating an account you are accepting the terms of use and user agreement. SyveNex is 100% private. Your data is never sold or shared.";
            SignIn_TOU_UA2 = "By creating an account you agree to our Terms of Use and Privacy Policy";
        }
 
        public override string ToString()
        {
            // Newtonsoft serializes every public readable property, using the property names as
            // keys. That includes the Color values, the dictionary and the nullable fields, whose
            // null values are written out as null.
            return JsonConvert.SerializeObject(this);
        }
        #endregion

        #region UI Properties
        /// <summary>
        /// This and the other error message strings start null, and nothing in this class assigns
        /// them.
        /// </summary>
        string signUpVipCodeErrorMessage;
        public string SignUpVipCodeErrorMessage
        {
            get { return signUpVipCodeErrorMessage; }
            set { SetProperty(ref signUpVipCodeErrorMessage, value); }
        }



        Color selected_TextColor;
        public Color Selected_TextColor
        {
            get { return selected_TextColor; }
            set { SetProperty(ref selected_TextColor, value); }    
        }

        Color notSelected_TextColor;
        public Color NotSelected_TextColor
        {
            get { return notSelected_TextColor; }
            set { SetProperty(ref notSelected_TextColor, value); }
        }

        Color default_TextColor;
        public Color Default_TextColor
        {
            get { return default_TextColor; }
            set { SetProperty(ref default_TextColor, value); }
        }

        Color selected_BarColor;
        public Color Selected_BarColor
        {
            get { return selected_BarColor; }
            set { SetProperty(ref selected_BarColor, value); }
        }

        Color buttonBackgroundColor;
        public Color ButtonBackgroundColor
        {
            get { return buttonBackgroundColor; }
            set { SetProperty(ref buttonBackgroundColor, value); }
        }

        Color buttonTextColor;
        public Color ButtonTextColor
        {
            get { return buttonTextColor; }
            set { SetProperty(ref buttonTextColor, value); }
        }

        string signInErrorMessage;
        public string SignInErrorMessage
        {
            get { return signInErrorMessage; }
            set { SetProperty(ref signInErrorMessage, value); }
        }

        string signUpErrorMessage;
        public string SignUpErrorMessage
        {
            get { return signUpErrorMessage; }
            set { SetProperty(ref signUpErrorMessage, value); }
        }

        string forgotPasswordErrorMessage;
        public string ForgotPasswordErrorMessage
        {
            get { return forgotPasswordErrorMessage; }
            set { SetProperty(ref forgotPasswordErrorMessage, value); }
        }


        int signInUpFlow_CentralWidth;
        public int SignInUpFlow_CentralWidth
        {
            get { return signInUpFlow_CentralWidth; }
            set {
                SetProperty(ref signInUpFlow_CentralWidth, value);
            }
        }

        string initDataErrorMessage;
        public string InitDataErrorMessage
        {
            get { return initDataErrorMessage; }
            set { SetProperty(ref initDataErrorMessage, value); }
        }

        #endregion
    }


}
