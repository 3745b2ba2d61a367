/*
 * A web control that, during page load, reads the upload configuration for the current list. When
 * IsDisabled reports the feature is off for the current user, it registers a stylesheet that hides
 * the upload controls. The list is the current item's parent list, or else the context list; if
 * neither exists, nothing is registered. IsDisabled starts from the configuration's IsDisable
 * flag. A non-empty group list overrides that flag and denies access unless the user belongs to,
 * or owns, one of those groups.
 */
using System;
using FileUploaderHtml.Configuration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace FileUploaderHtml
{
    public class HideAction : System.Web.UI.WebControls.WebControl
    {
        /// <summary>
        /// EnsureChildControls runs CreateChildControls during load, so the stylesheet is
        /// registered before the page renders.
        /// </summary>
        protected override void OnLoad(EventArgs e) { this.EnsureChildControls(); base.OnLoad(e); }

        /// <summary>
        /// Returns false for a null config. Example: with IsDisable = false and SPGroups =
        /// ["Editors"], a user who is neither a member nor an owner of Editors gets true; the same
        /// user added to Editors gets false.
        /// </summary>
        public static bool IsDisabled(ConfigItem config)
        {
            bool disable = false;
            if (config != null)
            {
                disable = config.IsDisable == true;

                if (config.SPGroups != null && config.SPGroups.Count > 0)
                {
                    //Если задан хотябы один, то скроем для всех, а после проверки, если пользователь входит - откроем
                    //Если просто закрыт, то все доступы открыты
                    //Если удалили все группы, то просто выключаем, тоже всех открываем

                    disable = true;
                    var user = SPContext.Current.Web.CurrentUser;
                    // The first group that grants access ends the loop; groups after it are not
                    // checked.
                    foreach (var group in config.SPGroups)
                    {
                        try
                        {
                            // Any exception while looking up or checking a group, such as a name
                            // that does not resolve to a group, is swallowed and the next group is
                            // tried.
                            var spGroup = SPContext.Current.Web.Groups[group];
                            if (spGroup.ContainsCurrentUser)
                            {
                                disable = false;
                                break;
                            }

                            if (disable)
                            {
                                // A group's owner can be either a group or a single user, so both
                                // cases are checked: membership in the owning group, or the same
                                // login name as the owning user.
                                var ownerGroup = spGroup.Owner as SPGroup;
                                if (ownerGroup != null && ownerGroup.ContainsCurrentUser)
                                {
                                    disable = false;
                                    break;
                                }
                                var ownerUser = spGroup.Owner as SPUser;
                                if (ownerUser != null && ownerUser.LoginName == user.LoginName)
                                {
                                    disable = false;
                                    break;
                                }
                            }

                        }
                        catch { }
                    }
                }
            }

            return disable;

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            string spWebID = SPContext.Current.Web.ID.ToString();
            SPList currentList = null;

            //Списки и библиотеки
            if (SPContext.Current.ListItem != null)
            {
                // On list item and library item pages, the item's parent list is used.
                currentList = SPContext.Current.ListItem.ParentList;
            }

            //Сводка списка
            if (currentList == null)
            {
                currentList = SPContext.Current.List;
            }



            if (currentList != null)
            {
                Configuration.ConfigMapper mapper = new Configuration.ConfigMapper(currentList.ID.ToString(),
                                    SPContext.Current.Site, spWebID);

                //Если выключен, то регистрируем стили, чтобы скрыть контроллы
                if (IsDisabled(mapper.GetListConfig()))
                {
                    CssRegistration.Register(this, "/_layouts/15/FileUploaderHtml/Style/hidePriradorUpload.css?v=1.6.45");
                }
            }
        }

    }
}
