/*
 * Holds the choice made in the dialog that asks how to reload a project, together with a flag for
 * not asking again. The constructor preselects an option. GetResult pairs the current Option with
 * IsOk true, while Result.Default stands for a cancelled dialog carrying the Cancel option.
 */
namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Common.SettingOptions;

    public class ProjectReloadConfirm : ViewModelBase, IDialogWindow
    {
        public class Result
        {
            private bool _isOk;
            private ProjectReloadOption _option;

            /// <summary>
            /// A single static instance shared by every reader, standing for a dialog closed
            /// without OK.
            /// </summary>
            public static Result Default = new Result() { IsOk = false, Option = ProjectReloadOption.Cancel };

            public bool IsOk
            {
                get
                {
                    return _isOk;
                }
                set
                {
                    _isOk = value;
                }
            }

            public ProjectReloadOption Option
            {
                get
                {
                    return _option;
                }
                set
                {
                    _option = value;
                }
            }
        }

        private ProjectReloadOption _option;
        private bool _dontAskMeAgain;

        public ProjectReloadOption Option
        {
            get
            {
                return _option;
            }
            set
            {
                _option = value;
            }
        }

        public bool DontAskMeAgain
        {
            get
            {
                return _dontAskMeAgain;
            }
            set
            {
                _dontAskMeAgain = value;
            }
        }

        public ProjectReloadConfirm(ProjectReloadOption option)
        {
            // The preselected option is written to the field directly; Option's setter raises no
            // notification either.
            _option = option;
        }

        /// <summary>
        /// Only the option travels in the result; DontAskMeAgain is not carried in it.
        /// </summary>
        public Result GetResult() => new Result { IsOk = true, Option = Option };
    }
}
