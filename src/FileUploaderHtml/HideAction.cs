using System;
using FileUploaderHtml.Configuration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace FileUploaderHtml
{
    public class HideAction : System.Web.UI.WebControls.WebControl
    {
        protected override void OnLoad(EventArgs e) { this.EnsureChildControls(); base.OnLoad(e); }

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
                    foreach (var group in config.SPGroups)
                    {
                        try
                        {
                            var mgroup = SPContext.Current.Web.Groups[group];
                            if (mgroup.ContainsCurrentUser)
                            {
                                disable = false;
                                break;
                            }

                            if (disable)
                            {
                                var mgr = mgroup.Owner as SPGroup;
                                if (mgr != null && mgr.ContainsCurrentUser)
                                {
                                    disable = false;
                                    break;
                                }
                                var mur = mgroup.Owner as SPUser;
                                if (mur != null && mur.LoginName == user.LoginName)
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
            SPList cur_list = null;

            //Списки и библиотеки
            if (SPContext.Current.ListItem != null)
            {
                cur_list = SPContext.Current.ListItem.ParentList;
            }

            //Сводка списка
            if (cur_list == null)
            {
                cur_list = SPContext.Current.List;
            }



            if (cur_list != null)
            {
                Configuration.ConfigMapper mapper = new Configuration.ConfigMapper(cur_list.ID.ToString(),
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
