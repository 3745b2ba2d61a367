/*
 * Extension methods that classify an SPList by its base template as a library, a task list or a
 * calendar. Each returns true only for the template types it names and false for all others.
 */
using Microsoft.SharePoint;

namespace FileUploaderHtml
{
    public static class ListExtension
    {
        /// <summary>
        /// For example, a picture library returns true and a generic custom list returns false.
        /// </summary>
        public static bool IsLibrary(this SPList list)
        {
            switch (list.BaseTemplate)
            {
                case SPListTemplateType.DocumentLibrary:
                case SPListTemplateType.PictureLibrary:
                case SPListTemplateType.WebPageLibrary:
                case SPListTemplateType.MySiteDocumentLibrary:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Covers the ordinary, Gantt, timeline-with-hierarchy and admin task templates.
        /// </summary>
        public static bool IsTasks(this SPList list)
        {
            switch (list.BaseTemplate)
            {
                case SPListTemplateType.Tasks:
                case SPListTemplateType.GanttTasks:
                case SPListTemplateType.TasksWithTimelineAndHierarchy:
                case SPListTemplateType.AdminTasks:
                    return true;
                default:
                    return false;
            }

        }


        /// <summary>
        /// Compares the template to Events and also, through an int cast, to a raw numeric template
        /// id.
        /// </summary>
        public static bool IsCalendar(this SPList list)
        {
            return list.BaseTemplate == SPListTemplateType.Events ||
                   (int)list.BaseTemplate == 421;
        }
    }
}
