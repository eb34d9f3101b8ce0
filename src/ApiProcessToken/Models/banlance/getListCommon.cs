/*
 * Builds campaign lists for the balance area by reading DataSets from balanceDataAccess and
 * copying each row into string-valued model objects. The two campaign-level methods fetch campaign
 * rows first. For each campaign they then call the five per-campaign list methods, which attach
 * the linked services, balances, expiry dates, short codes and subscriber lists. Every list method
 * reads only the first table of its DataSet and converts each column with ToString. The database
 * call and the mapping sit in a try block whose empty catch returns whatever list was built up to
 * that point. Paged methods report paging through out strings, which echo the request until the
 * first returned row supplies the values from the database.
 */
using ApiProcess.Models.balance;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;

namespace ApiProcessToken.Models.banlance
{
    /// <summary>
    /// Holds only static methods and no fields, so callers share no state through it and need no
    /// setup or particular call order.
    /// </summary>
    public class getListCommon
    {

        /// <summary>
        /// Returns one page of campaigns matching the filters, each with its five linked lists
        /// filled in; all filters go through to the data layer as strings without parsing, and the
        /// paging outputs describe the page actually returned.
        /// </summary>
        public static List<campaignObj> getListCam(string id, string users, string name, string code, string fromDate, string toDate, string order, string rowsOnPage, string seqPage, string status, out string _rowsOnPage, out string _seqPage, out string _totalPage, string isDefault, string isMyservice)
        {
            // Until a row arrives, the outputs echo the request and the total page count stays at
            // "100"; for example, asking for rowsOnPage "20", seqPage "3" with no matching rows
            // hands back "20", "3" and "100".
            _rowsOnPage = rowsOnPage;
            _seqPage = seqPage;
            _totalPage = "100";

            // Write-only sinks for the paging outputs of the child lookups below; their values are
            // overwritten on every call and never read.
            string _ranking, _action, _playActive;

            List<campaignObj> list = new List<campaignObj>();

            try
            {
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camGetList(id, users, name, code, fromDate, toDate, order, rowsOnPage, seqPage, status, isDefault, isMyservice);
                // A null DataSet or one with no rows in its first table leads to an empty list,
                // with the paging outputs left at the defaults set above.
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    // Paging values come from the first row only; the same columns on later rows
                    // are ignored.
                    _rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // Builds one campaignObj per row, keeping the row order the data layer
                    // returned.
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignObj o = new campaignObj();
                        // ToString turns a database NULL (DBNull) into an empty string, so callers
                        // see "" rather than null for missing values.
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.code = ds.Tables[0].Rows[k]["CODE"].ToString();
                        o.name = ds.Tables[0].Rows[k]["NAME"].ToString();
                        o.fromDate = ds.Tables[0].Rows[k]["FROM_DATE"].ToString();
                        o.toDate = ds.Tables[0].Rows[k]["TO_DATE"].ToString();
                        o.fromHour = ds.Tables[0].Rows[k]["FROM_HOUR"].ToString();
                        o.toHour = ds.Tables[0].Rows[k]["TO_HOUR"].ToString();
                        // The RULE_ADD column is stored under the shorter property name rule.
                        o.rule = ds.Tables[0].Rows[k]["RULE_ADD"].ToString();
                        o.priority = ds.Tables[0].Rows[k]["PRIORITY"].ToString();
                        o.balanceId = ds.Tables[0].Rows[k]["BALANCE_ID"].ToString();
                        o.expireDateId = ds.Tables[0].Rows[k]["EXPIRE_DATE_ID"].ToString();
                        o.status = ds.Tables[0].Rows[k]["STATUS"].ToString();
                        o.numberDisplay = ds.Tables[0].Rows[k]["NUMBER_DISPLAY"].ToString();
                        o.addType = ds.Tables[0].Rows[k]["ADD_TYPE"].ToString();
                        o.title = ds.Tables[0].Rows[k]["TITLE"].ToString();
                        o.isReload = ds.Tables[0].Rows[k]["IS_RELOAD"].ToString();
                        o.isDefault = ds.Tables[0].Rows[k]["IS_DEFAULT"].ToString();
                        o.isMyService = ds.Tables[0].Rows[k]["IS_MYSERVICE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();
                        // Each campaign triggers five more data calls with the campaign's id, the
                        // caller's user, date range and order, plus fixed arguments: page 1 of up
                        // to 100000 rows, channel "WEB", language "EN". A page of 20 campaigns
                        // therefore costs 1 + 5 × 20 = 101 database calls.
                        o.listServiceMapCam = getListServiceOfCam("-1", users, o.id, fromDate, toDate, order, "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listBalanceMapCam = getListBalanceOfCam("-1", users, o.id, fromDate, toDate, order, "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listExpireMapCam = getListExpireOfCam("-1", users, o.id, fromDate, toDate, order, "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listShortCodeMapCam = getListShortCodeOfCam("-1", users, o.id, fromDate, toDate, order, "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listSubMapCam = getListSubOfCam("-1", users, o.id, fromDate, toDate, order, "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        // The campaign is added only after all five child lists are built, so an
                        // exception in this row drops it while keeping the campaigns already
                        // added.
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // After an exception this can be a partial list holding the rows mapped before the
            // failure, and the caller cannot tell it apart from a complete result.
            return list;
        }

        /// <summary>
        /// Returns every campaign that camGetListCalendar yields for the user, date range and
        /// status, with no paging outputs, and maps rows the same way as getListCam.
        /// </summary>
        public static List<campaignObj> getListCamCalendar(string users,
                                                           string fromDate,
                                                           string toDate,
                                                           string status)
        {
            string _ranking, _action, _playActive;
            List<campaignObj> list = new List<campaignObj>();

            try
            {
                // Only four filters reach the data layer here. There is no id, name, code, order
                // or page argument.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camGetListCalendar(users, fromDate, toDate, status);
                // A null or empty result returns an empty list.
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignObj o = new campaignObj();
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.code = ds.Tables[0].Rows[k]["CODE"].ToString();
                        o.name = ds.Tables[0].Rows[k]["NAME"].ToString();
                        o.fromDate = ds.Tables[0].Rows[k]["FROM_DATE"].ToString();
                        o.toDate = ds.Tables[0].Rows[k]["TO_DATE"].ToString();
                        o.fromHour = ds.Tables[0].Rows[k]["FROM_HOUR"].ToString();
                        o.toHour = ds.Tables[0].Rows[k]["TO_HOUR"].ToString();
                        o.rule = ds.Tables[0].Rows[k]["RULE_ADD"].ToString();
                        o.priority = ds.Tables[0].Rows[k]["PRIORITY"].ToString();
                        o.balanceId = ds.Tables[0].Rows[k]["BALANCE_ID"].ToString();
                        o.expireDateId = ds.Tables[0].Rows[k]["EXPIRE_DATE_ID"].ToString();
                        o.status = ds.Tables[0].Rows[k]["STATUS"].ToString();
                        o.numberDisplay = ds.Tables[0].Rows[k]["NUMBER_DISPLAY"].ToString();
                        o.addType = ds.Tables[0].Rows[k]["ADD_TYPE"].ToString();
                        o.title = ds.Tables[0].Rows[k]["TITLE"].ToString();
                        o.isReload = ds.Tables[0].Rows[k]["IS_RELOAD"].ToString();
                        o.isDefault = ds.Tables[0].Rows[k]["IS_DEFAULT"].ToString();
                        o.isMyService = ds.Tables[0].Rows[k]["IS_MYSERVICE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();
                        // Child lists are always requested in "asc" order here, because this
                        // method takes no order argument to forward.
                        o.listServiceMapCam = getListServiceOfCam("-1", users, o.id, fromDate, toDate, "asc", "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listBalanceMapCam = getListBalanceOfCam("-1", users, o.id, fromDate, toDate, "asc", "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listExpireMapCam = getListExpireOfCam("-1", users, o.id, fromDate, toDate, "asc", "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listShortCodeMapCam = getListShortCodeOfCam("-1", users, o.id, fromDate, toDate, "asc", "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        o.listSubMapCam = getListSubOfCam("-1", users, o.id, fromDate, toDate, "asc", "100000", "1", "WEB", "EN", out _ranking, out _action, out _playActive);
                        // As in getListCam, a failure in any row ends the loop, and the campaigns
                        // already added are still returned.
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Returns what was built before any exception, possibly nothing.
            return list;
        }

        /// <summary>
        /// Lists the service links of one campaign. Each row holds the link's own columns plus the
        /// joined service's columns, which carry an "o" prefix.
        /// </summary>
        public static List<campaignAddObj> getListServiceOfCam(string id, string users, string campaignId, string fromDate, string toDate, string order, string rowsOnPage, string seqPage, string channel, string language, out string _rowsOnPage, out string _seqPage, out string _totalPage)
        {
            _rowsOnPage = rowsOnPage;
            _seqPage = seqPage;
            // Same paging defaults as the other list methods: the request is echoed and the total
            // page count is "100" until the first row overrides them.
            _totalPage = "100";

            List<campaignAddObj> list = new List<campaignAddObj>();

            try
            {
                // The data call receives the id, user, campaign, dates, order and paging. It gets
                // no channel or language argument.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camAddGetList(id, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage);
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    _rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    // Paging comes from the first row only.
                    _totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignAddObj o = new campaignAddObj();
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.campaignId = ds.Tables[0].Rows[k]["CAMPAIGN_ID"].ToString();
                        o.serviceAddId = ds.Tables[0].Rows[k]["SERVICE_ADD_ID"].ToString();
                        o.isDelete = ds.Tables[0].Rows[k]["IS_DELETE"].ToString();
                        o.note = ds.Tables[0].Rows[k]["NOTE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();
                        // USSD_DISPLAY and KEY_REGISTER belong to the link row itself, not to the
                        // joined service.
                        o.ussdDisplay = ds.Tables[0].Rows[k]["USSD_DISPLAY"].ToString();
                        o.keyRegister = ds.Tables[0].Rows[k]["KEY_REGISTER"].ToString();

                        // A fresh serviceObj is built for every link row, so a service linked
                        // twice appears as two separate objects with equal values.
                        serviceObj s = new serviceObj();
                        s.id = ds.Tables[0].Rows[k]["oID"].ToString();
                        s.code = ds.Tables[0].Rows[k]["oCODE"].ToString();
                        s.name = ds.Tables[0].Rows[k]["oNAME"].ToString();
                        s.description = ds.Tables[0].Rows[k]["oDESCRIPTION"].ToString();
                        s.shortCode = ds.Tables[0].Rows[k]["oSHORT_CODE"].ToString();
                        s.command = ds.Tables[0].Rows[k]["oCOMMAND_REGISTER"].ToString();
                        s.contentEn = ds.Tables[0].Rows[k]["oCONTENT_EN"].ToString();
                        s.contentFr = ds.Tables[0].Rows[k]["oCONTENT_FR"].ToString();
                        s.contentLc = ds.Tables[0].Rows[k]["oCONTENT_LC"].ToString();
                        s.note = ds.Tables[0].Rows[k]["oNOTE"].ToString();
                        s.companyId = ds.Tables[0].Rows[k]["oCOMPANY_ID"].ToString();
                        s.usersCreated = ds.Tables[0].Rows[k]["oUSERS_CREATED"].ToString();
                        s.dateCreated = ds.Tables[0].Rows[k]["oDATE_CREATED"].ToString();
                        s.usersUpdate = ds.Tables[0].Rows[k]["oUSERS_UPDATE"].ToString();
                        s.dateUpdate = ds.Tables[0].Rows[k]["oDATE_UPDATE"].ToString();
                        s.dateUpdate = ds.Tables[0].Rows[k]["oDATE_UPDATE"].ToString();
                        // The USSD message columns map to the properties as named, including
                        // msgRegisterFlase for the failure message.
                        s.msgRegisterSuccess = ds.Tables[0].Rows[k]["oUSSD_MSG_REGISTER_SUC"].ToString();
                        s.msgRegisterFlase = ds.Tables[0].Rows[k]["oUSSD_MSG_REGISTER_FAIL"].ToString();
                        s.msgConfirm = ds.Tables[0].Rows[k]["oUSSD_CONFIRM"].ToString();
                        s.isActive = ds.Tables[0].Rows[k]["oIS_ACTIVE"].ToString();
                        // Each link carries exactly one nested service, taken from the same row.
                        o.serviceObj = s;
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Returns the rows mapped before any exception, or an empty list.
            return list;
        }


        /// <summary>
        /// Lists the expiry-date links of one campaign. Each row pairs the link with the joined
        /// expiry definition from the "o"-prefixed columns.
        /// </summary>
        public static List<campaignExpObj> getListExpireOfCam(string id, string users, string campaignId, string fromDate, string toDate, string order, string rowsOnPage, string seqPage, string channel, string language, out string _rowsOnPage, out string _seqPage, out string _totalPage)
        {
            _rowsOnPage = rowsOnPage;
            _seqPage = seqPage;
            _totalPage = "100";

            List<campaignExpObj> list = new List<campaignExpObj>();

            try
            {
                // Unlike the service lookup, channel and language are forwarded to the data layer.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camExpGetList(id, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language);
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    _rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    // Paging values above come from row 0, and every row, row 0 included, is
                    // mapped here.
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignExpObj o = new campaignExpObj();
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.campaignId = ds.Tables[0].Rows[k]["CAMPAIGN_ID"].ToString();
                        // REF_ID holds the linked expiry id. The balance, short code and
                        // subscriber lookups read the same column name into their own id
                        // properties.
                        o.expireId = ds.Tables[0].Rows[k]["REF_ID"].ToString();
                        o.isDelete = ds.Tables[0].Rows[k]["IS_DELETE"].ToString();
                        o.note = ds.Tables[0].Rows[k]["NOTE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();

                        // A new expireDate per row. The total-day, minimum and maximum values stay
                        // as strings, with no range check.
                        expireDate s = new expireDate();
                        s.id = ds.Tables[0].Rows[k]["oid"].ToString();
                        s.code = ds.Tables[0].Rows[k]["ocode"].ToString();
                        s.name = ds.Tables[0].Rows[k]["oname"].ToString();
                        s.totalDay = ds.Tables[0].Rows[k]["oTOTAL_DAY_USE"].ToString();
                        s.min = ds.Tables[0].Rows[k]["oV_MIN"].ToString();
                        s.max = ds.Tables[0].Rows[k]["oV_MAX"].ToString();
                        s.note = ds.Tables[0].Rows[k]["oNOTE"].ToString();
                        s.usersCreated = ds.Tables[0].Rows[k]["oUSERS_CREATED"].ToString();
                        s.dateCreated = ds.Tables[0].Rows[k]["oDATE_CREATED"].ToString();
                        s.usersUpdate = ds.Tables[0].Rows[k]["oUSERS_UPDATE"].ToString();
                        s.dateUpdate = ds.Tables[0].Rows[k]["oDATE_UPDATE"].ToString();
                        s.isActive = ds.Tables[0].Rows[k]["oIS_ACTIVE"].ToString();
                        // Each link owns its own nested expireDate.
                        o.expireDate = s;
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // A partial or empty list comes back if the data call or a column lookup throws.
            return list;
        }

        /// <summary>
        /// Lists the short codes linked to one campaign, with the same paging and error behaviour
        /// as the other per-campaign lookups.
        /// </summary>
        public static List<campaignScObj> getListShortCodeOfCam(string id, string users, string campaignId, string fromDate, string toDate, string order, string rowsOnPage, string seqPage, string channel, string language, out string _rowsOnPage, out string _seqPage, out string _totalPage)
        {
            _rowsOnPage = rowsOnPage;
            _seqPage = seqPage;
            _totalPage = "100";

            List<campaignScObj> list = new List<campaignScObj>();

            try
            {
                // Channel and language are forwarded along with the filters and paging.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camScGetList(id, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language);
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    _rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignScObj o = new campaignScObj();
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.campaignId = ds.Tables[0].Rows[k]["CAMPAIGN_ID"].ToString();
                        // REF_ID is read as the short code id.
                        o.shortCodeId = ds.Tables[0].Rows[k]["REF_ID"].ToString();
                        o.isDelete = ds.Tables[0].Rows[k]["IS_DELETE"].ToString();
                        o.note = ds.Tables[0].Rows[k]["NOTE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();

                        // Only the id and name of the short code are copied, so its other fields
                        // keep their defaults.
                        shortCodeObj s = new shortCodeObj();
                        s.id = ds.Tables[0].Rows[k]["oid"].ToString();
                        s.name = ds.Tables[0].Rows[k]["oname"].ToString();
                        o.shortCodeObj = s;
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Returns the rows mapped before any exception.
            return list;
        }

        /// <summary>
        /// Lists the balances linked to one campaign, pairing each link with the joined balance
        /// definition from the "o"-prefixed columns.
        /// </summary>
        public static List<campaignBalObj> getListBalanceOfCam(string id, string users, string campaignId, string fromDate, string toDate, string order, string rowsOnPage, string seqPage, string channel, string language, out string _rowsOnPage, out string _seqPage, out string _totalPage)
        {
            _rowsOnPage = rowsOnPage;
            _seqPage = seqPage;
            _totalPage = "100";

            List<campaignBalObj> list = new List<campaignBalObj>();

            try
            {
                // Channel and language go to the data layer unchanged.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camBalGetList(id, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language);
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    _rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignBalObj o = new campaignBalObj();
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.campaignId = ds.Tables[0].Rows[k]["CAMPAIGN_ID"].ToString();
                        // REF_ID is read as the balance id.
                        o.balanceId = ds.Tables[0].Rows[k]["REF_ID"].ToString();
                        o.isDelete = ds.Tables[0].Rows[k]["IS_DELETE"].ToString();
                        o.note = ds.Tables[0].Rows[k]["NOTE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();

                        // The minimum and maximum come from the lower-case "ov_min" and "ov_max"
                        // columns and are kept as strings.
                        balanceObj s = new balanceObj();
                        s.id = ds.Tables[0].Rows[k]["oid"].ToString();
                        s.code = ds.Tables[0].Rows[k]["ocode"].ToString();
                        s.name = ds.Tables[0].Rows[k]["oname"].ToString();
                        s.min = ds.Tables[0].Rows[k]["ov_min"].ToString();
                        s.max = ds.Tables[0].Rows[k]["ov_max"].ToString();
                        s.isActive = ds.Tables[0].Rows[k]["oIS_ACTIVE"].ToString();
                        s.note = ds.Tables[0].Rows[k]["oNOTE"].ToString();
                        s.usersCreated = ds.Tables[0].Rows[k]["oUSERS_CREATED"].ToString();
                        s.dateCreated = ds.Tables[0].Rows[k]["oDATE_CREATED"].ToString();
                        s.usersUpdate = ds.Tables[0].Rows[k]["oUSERS_UPDATE"].ToString();
                        s.dateUpdate = ds.Tables[0].Rows[k]["oDATE_UPDATE"].ToString();
                        // Each link gets its own nested balanceObj built from this row.
                        o.balanceObj = s;
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // An exception anywhere leaves the list as built so far.
            return list;
        }

        /// <summary>
        /// Lists the subscriber lists linked to one campaign. Each row pairs the link with the
        /// joined list's columns, which carry an "o" prefix.
        /// </summary>
        public static List<campaignSubObj> getListSubOfCam(string id, string users, string campaignId, string fromDate, string toDate, string order, string rowsOnPage, string seqPage, string channel, string language, out string _rowsOnPage, out string _seqPage, out string _totalPage)
        {
            _rowsOnPage = rowsOnPage;
            _seqPage = seqPage;
            _totalPage = "100";

            List<campaignSubObj> list = new List<campaignSubObj>();

            try
            {
                // Channel and language are forwarded with the other arguments.
                DataSet ds = ResfullApi.Models.balance.balanceDataAccess.camSubGetList(id, users, campaignId, fromDate, toDate, order, rowsOnPage, seqPage, channel, language);
                if (ds != null & ds.Tables[0].Rows.Count > 0)
                {
                    _rowsOnPage = ds.Tables[0].Rows[0]["ROW_ON_PAGE"].ToString();
                    _seqPage = ds.Tables[0].Rows[0]["SEQ_PAGE"].ToString();
                    _totalPage = ds.Tables[0].Rows[0]["TOTAL_PAGE"].ToString();
                    for (int k = 0; k < ds.Tables[0].Rows.Count; k++)
                    {
                        campaignSubObj o = new campaignSubObj();
                        o.id = ds.Tables[0].Rows[k]["ID"].ToString();
                        o.campaignId = ds.Tables[0].Rows[k]["CAMPAIGN_ID"].ToString();
                        // REF_ID is read as the subscriber list id.
                        o.subId = ds.Tables[0].Rows[k]["REF_ID"].ToString();
                        o.isDelete = ds.Tables[0].Rows[k]["IS_DELETE"].ToString();
                        o.note = ds.Tables[0].Rows[k]["NOTE"].ToString();
                        o.usersCreated = ds.Tables[0].Rows[k]["USERS_CREATED"].ToString();
                        o.dateCreated = ds.Tables[0].Rows[k]["DATE_CREATED"].ToString();
                        o.usersUpdate = ds.Tables[0].Rows[k]["USERS_UPDATE"].ToString();
                        o.dateUpdate = ds.Tables[0].Rows[k]["DATE_UPDATE"].ToString();

                        // Copies the joined list's type, status and file and record counters, all
                        // as strings with no arithmetic on them.
                        listSubObj s = new listSubObj();
                        s.id = ds.Tables[0].Rows[k]["oid"].ToString();
                        s.code = ds.Tables[0].Rows[k]["ocode"].ToString();
                        s.name = ds.Tables[0].Rows[k]["oname"].ToString();
                        s.listType = ds.Tables[0].Rows[k]["oLIST_TYPE"].ToString();
                        s.status = ds.Tables[0].Rows[k]["oSTATUS"].ToString();
                        s.totalFile = ds.Tables[0].Rows[k]["oTOTAL_FILE"].ToString();
                        s.totalRecord = ds.Tables[0].Rows[k]["oTOTAL_RECORD"].ToString();
                        s.totalSuccess = ds.Tables[0].Rows[k]["oTOTAL_SUCCESS"].ToString();
                        s.totalFalse = ds.Tables[0].Rows[k]["oTOTAL_FALSE"].ToString();
                        // The nested list has its own deletion flag, separate from the link's
                        // IS_DELETE mapped above.
                        s.isDelete = ds.Tables[0].Rows[k]["oIS_DELETE"].ToString();
                        s.note = ds.Tables[0].Rows[k]["oNOTE"].ToString();
                        s.usersCreated = ds.Tables[0].Rows[k]["oUSERS_CREATED"].ToString();
                        s.dateCreated = ds.Tables[0].Rows[k]["oDATE_CREATED"].ToString();
                        s.usersUpdate = ds.Tables[0].Rows[k]["oUSERS_UPDATE"].ToString();
                        s.dateUpdate = ds.Tables[0].Rows[k]["oDATE_UPDATE"].ToString();
                        s.isActive = ds.Tables[0].Rows[k]["oIS_ACTIVE"].ToString();
                        // One nested listSubObj per link row, never shared between rows.
                        o.listSubObj = s;
                        list.Add(o);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // The final list may be partial if mapping stopped on an exception.
            return list;
        }
    }
}
