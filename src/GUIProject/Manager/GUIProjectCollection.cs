using System;

namespace SolriTor.GUIProject.Manager
{
    public enum UserAction
    {
        /// <summary>
        /// Unknown is 0, the value of an unset UserAction.
        /// </summary>
        Unknown,
        Yes,//it's default if user select OK when add item in ProjectCollection
        No,//it's default if user select Cancel when add item in ProjectCollection
        Cancel,//only use in NewProject Item
    }

    public enum HistoryCategory
    {
        /// <summary>
        /// Ordered from newest to oldest.
        /// </summary>
        Today,
        ThisWeek,
        ThisMonth,
        More,
    }



    /*
        interface:IXmlParser
     */

    public interface IXmlParser
    {
        int UpdateXml(String xml);
        int LoadXml(String xml);
    }



    /*
        interface:ISaveProjectProxy
     */

    public interface ISaveProjectProxy
    {
        void Reset();
        UserAction DoCheckAndSave();
    }
}
