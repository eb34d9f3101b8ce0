/*
 * Wraps stored procedures of the Oracle package news_pkg as static methods that each return a
 * DataSet. Every method follows the same path: it names one package procedure, builds an
 * OracleParameter array whose last element is an output RefCursor named P_RESULT, fills the input
 * values by array index from its string arguments, and passes the procedure name, an empty string
 * and the array to DataAccess.getDataFromProcedure. No state is kept between calls, and each call
 * builds its own parameter array, so the methods can be called in any order. Every input,
 * including ids, dates, counts and flags, is a string, and this class neither checks nor converts
 * any of them.
 */
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models
{
    /// <summary>
    /// Holds only static methods, so callers use the class name directly, as in
    /// newsWebDataAccess.sv_news_getById(...), and never need an instance.
    /// </summary>
    public class newsWebDataAccess
    {
        /// <summary>
        /// Does nothing, since the class has no instance fields to set up.
        /// </summary>
        public newsWebDataAccess()
        {
        }
        /// <summary>
        /// Calls news_pkg.sv_news_up_read with a user value, a service id and a news id, and
        /// returns the DataSet that getDataFromProcedure produces from the call.
        /// </summary>
        public static DataSet sv_news_up_read(string v_usres, string v_serviceId, string v_newsId)
        {
            // The empty starting value is overwritten on the next line, so only the
            // package-qualified name is ever passed on.
            string procedureName = "";
            procedureName = "news_pkg.sv_news_up_read";
            // Three NVarchar2 inputs come first and the P_RESULT RefCursor output comes last.
            // Because the output sits at the end, the index assignments below cover only positions
            // 0 to 2 and never give it a value.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_usres", OracleDbType.NVarchar2),
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_newsId", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Index 0 is the parameter named v_usres. Each index below must stay in step with the
            // array order above, because values are placed by position in the array, not by name.
            OracleParams[0].Value = v_usres;
            OracleParams[1].Value = v_serviceId;
            OracleParams[2].Value = v_newsId;
            // The same empty second argument is passed by every method in this class.
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Takes the same three arguments as sv_news_up_read but calls news_pkg.svs_send_sms. Its
        /// first parameter is named v_users rather than v_usres.
        /// </summary>
        public static DataSet sv_news_sendMT(string v_usres, string v_serviceId, string v_newsId)
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_send_sms";
            // Only the first parameter name and the procedure differ from sv_news_up_read.
            // P_RESULT is again last at index 3 and gets no value, since it is an output.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_newsId", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The method argument v_usres fills the parameter named v_users at index 0.
            OracleParams[0].Value = v_usres;
            OracleParams[1].Value = v_serviceId;
            OracleParams[2].Value = v_newsId;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Sends thirty text values plus the P_RESULT cursor to news_pkg.sv_news_insert. The
        /// argument order, the array order and the index assignments all agree, so the argument at
        /// zero-based position n fills OracleParams[n]. For example, v_topicId is argument 14 and
        /// fills OracleParams[14], which is the parameter named v_topicId. Reordering the arguments
        /// alone would silently move values into the wrong parameters.
        /// </summary>
        public static DataSet sv_news_insert(string v_serviceId,
         string v_parentId,
         string v_code,
         string v_name_global,
         string v_name_local,
         string v_description_global,
         string v_description_local,
         string v_introduction_global,
         string v_introduction_local,
         string v_icon,
         string v_logo,
         string v_content,
         string v_contenType,
         string v_provinceId,
         string v_topicId,
         string v_fromDate,
         string v_toDate,
         string is_show,
         string type,
         string users,
         string note,
         string v_name_global1,
         string v_name_global2,
         string v_description_global1,
         string v_description_global2,
         string v_content_global,
         string v_content_global1,
         string v_content_global2,
         string v_introduction_global1,
         string v_introduction_global2
         )
        {
            string procedureName = "";
            procedureName = "news_pkg.sv_news_insert";
            // The array has thirty-one entries, with P_RESULT at index 30. Clob is used for
            // v_introduction_global, v_introduction_local, v_content, v_note and the
            // content_global and introduction_global variants, while the names, descriptions, ids,
            // dates and flags are NVarchar2. This differs from sv_news_update: there, both
            // introductions are NVarchar2 and the name_global1/2 and description_global1/2 fields
            // are Clob.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_parentId", OracleDbType.NVarchar2),
                 new OracleParameter("v_code", OracleDbType.NVarchar2),
                 new OracleParameter("v_name_global", OracleDbType.NVarchar2),
                 new OracleParameter("v_name_local", OracleDbType.NVarchar2),
                 new OracleParameter("v_description_global", OracleDbType.NVarchar2),
                 new OracleParameter("v_description_local", OracleDbType.NVarchar2),
                 new OracleParameter("v_introduction_global", OracleDbType.Clob),
                 new OracleParameter("v_introduction_local", OracleDbType.Clob),
                 new OracleParameter("v_icon", OracleDbType.NVarchar2),
                 new OracleParameter("v_logo", OracleDbType.NVarchar2),
                 new OracleParameter("v_content", OracleDbType.Clob),
                 new OracleParameter("v_contenType", OracleDbType.NVarchar2),
                 new OracleParameter("v_provinceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_topicId", OracleDbType.NVarchar2),
                 new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                 new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                 new OracleParameter("v_isShow", OracleDbType.NVarchar2),
                 new OracleParameter("v_type", OracleDbType.NVarchar2),
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_note", OracleDbType.Clob),
                 new OracleParameter("v_name_global1", OracleDbType.NVarchar2),
                 new OracleParameter("v_name_global2", OracleDbType.NVarchar2),
                 new OracleParameter("v_description_global1", OracleDbType.NVarchar2),
                 new OracleParameter("v_description_global2", OracleDbType.NVarchar2),
                 new OracleParameter("v_content_global", OracleDbType.Clob),
                 new OracleParameter("v_content_global1", OracleDbType.Clob),
                 new OracleParameter("v_content_global2", OracleDbType.Clob),
                 new OracleParameter("v_introduction_global1", OracleDbType.Clob),
                 new OracleParameter("v_introduction_global2", OracleDbType.Clob),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Assignments run from index 0 to 29 in argument order. Inserting a new parameter in
            // the middle of the array means shifting every later index here by one.
            OracleParams[0].Value = v_serviceId;
            OracleParams[1].Value = v_parentId;
            OracleParams[2].Value = v_code;
            OracleParams[3].Value = v_name_global;
            OracleParams[4].Value = v_name_local;
            OracleParams[5].Value = v_description_global;
            OracleParams[6].Value = v_description_local;
            OracleParams[7].Value = v_introduction_global;
            OracleParams[8].Value = v_introduction_local;
            OracleParams[9].Value = v_icon;
            OracleParams[10].Value = v_logo;
            OracleParams[11].Value = v_content;
            OracleParams[12].Value = v_contenType;
            OracleParams[13].Value = v_provinceId;
            OracleParams[14].Value = v_topicId;
            // The dates are plain strings sent as NVarchar2. This method does not parse,
            // order-check or format them.
            OracleParams[15].Value = v_fromDate;
            OracleParams[16].Value = v_toDate;
            // The arguments is_show, type, users and note fill the parameters named v_isShow,
            // v_type, v_users and v_note at indexes 17 to 20.
            OracleParams[17].Value = is_show;
            OracleParams[18].Value = type;
            OracleParams[19].Value = users;
            OracleParams[20].Value = note;
            // Indexes 21 to 29 carry the numbered variants in pairs: the name, description,
            // content and introduction variants.
            OracleParams[21].Value = v_name_global1;
            OracleParams[22].Value = v_name_global2;
            OracleParams[23].Value = v_description_global1;
            OracleParams[24].Value = v_description_global2;
            OracleParams[25].Value = v_content_global;
            OracleParams[26].Value = v_content_global1;
            OracleParams[27].Value = v_content_global2;
            OracleParams[28].Value = v_introduction_global1;
            OracleParams[29].Value = v_introduction_global2;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
         /// <summary>
         /// Sends thirty text values plus P_RESULT to news_pkg.svs_news_update. Unlike
         /// sv_news_insert, it takes no users argument. It also carries vtype and vid at positions
         /// 13 and 14, between v_contenType and v_provinceId. As a result, v_provinceId through
         /// is_show sit two slots later than in the insert (v_provinceId is index 15 here and 13
         /// there), while from note onward the indexes match the insert again.
         /// </summary>
         public static DataSet sv_news_update(string v_serviceId,
         string v_parentId,
         string v_code,
         string v_name_global,
         string v_name_local,
         string v_description_global,
         string v_description_local,
         string v_introduction_global,
         string v_introduction_local,
         string v_icon,
         string v_logo,
         string v_content,
         string v_contenType,
         string vtype,
         string vid,
         string v_provinceId,
         string v_topicId,
         string v_fromDate,
         string v_toDate,
         string is_show,
         string note,
         string v_name_global1,
         string v_name_global2,
         string v_description_global1,
         string v_description_global2,
         string v_content_global,
         string v_content_global1,
         string v_content_global2,
         string v_introduction_global1,
         string v_introduction_global2
         )
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_update";
            // P_RESULT is at index 30 here as well. v_content, v_note and the numbered
            // content_global and introduction_global variants are Clob in both this array and the
            // insert array. However, the two introductions and the numbered name and description
            // variants are typed differently in the two arrays.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_parentId", OracleDbType.NVarchar2),
                 new OracleParameter("v_code", OracleDbType.NVarchar2),
                 new OracleParameter("v_name_global", OracleDbType.NVarchar2),
                 new OracleParameter("v_name_local", OracleDbType.NVarchar2),
                 new OracleParameter("v_description_global", OracleDbType.NVarchar2),
                 new OracleParameter("v_description_local", OracleDbType.NVarchar2),
                 new OracleParameter("v_introduction_global", OracleDbType.NVarchar2),
                 new OracleParameter("v_introduction_local", OracleDbType.NVarchar2),
                 new OracleParameter("v_icon", OracleDbType.NVarchar2),
                 new OracleParameter("v_logo", OracleDbType.NVarchar2),
                 new OracleParameter("v_content", OracleDbType.Clob),
                 new OracleParameter("v_contenType", OracleDbType.NVarchar2),
                 new OracleParameter("v_type", OracleDbType.NVarchar2),
                 new OracleParameter("v_Id", OracleDbType.NVarchar2),
                 new OracleParameter("v_provinceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_topicId", OracleDbType.NVarchar2),
                 new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                 new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                 new OracleParameter("v_isShow", OracleDbType.NVarchar2),
                 new OracleParameter("v_note", OracleDbType.Clob),
                 new OracleParameter("v_name_global1", OracleDbType.Clob),
                 new OracleParameter("v_name_global2", OracleDbType.Clob),
                 new OracleParameter("v_description_global1", OracleDbType.Clob),
                 new OracleParameter("v_description_global2", OracleDbType.Clob),
                 new OracleParameter("v_content_global", OracleDbType.Clob),
                 new OracleParameter("v_content_global1", OracleDbType.Clob),
                 new OracleParameter("v_content_global2", OracleDbType.Clob),
                 new OracleParameter("v_introduction_global1", OracleDbType.Clob),
                 new OracleParameter("v_introduction_global2", OracleDbType.Clob),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_serviceId;
            OracleParams[1].Value = v_parentId;
            OracleParams[2].Value = v_code;
            OracleParams[3].Value = v_name_global;
            OracleParams[4].Value = v_name_local;
            OracleParams[5].Value = v_description_global;
            OracleParams[6].Value = v_description_local;
            OracleParams[7].Value = v_introduction_global;
            OracleParams[8].Value = v_introduction_local;
            OracleParams[9].Value = v_icon;
            OracleParams[10].Value = v_logo;
            OracleParams[11].Value = v_content;
            OracleParams[12].Value = v_contenType;
            // vtype fills the parameter named v_type and vid fills v_Id. The insert array has a
            // v_type at index 18 but no v_Id at all.
            OracleParams[13].Value = vtype;
            OracleParams[14].Value = vid;
            OracleParams[15].Value = v_provinceId;
            OracleParams[16].Value = v_topicId;
            OracleParams[17].Value = v_fromDate;
            OracleParams[18].Value = v_toDate;
            // is_show reaches v_isShow at index 19, two slots after its place in the insert,
            // because of the two extra parameters ahead of it.
            OracleParams[19].Value = is_show;
            OracleParams[20].Value = note;
            OracleParams[21].Value = v_name_global1;
            OracleParams[22].Value = v_name_global2;
            OracleParams[23].Value = v_description_global1;
            OracleParams[24].Value = v_description_global2;
            OracleParams[25].Value = v_content_global;
            OracleParams[26].Value = v_content_global1;
            OracleParams[27].Value = v_content_global2;
            OracleParams[28].Value = v_introduction_global1;
            OracleParams[29].Value = v_introduction_global2;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Calls news_pkg.svs_news_getById with four inputs. The argument named language is sent as
        /// the parameter v_language.
        /// </summary>
        public static DataSet sv_news_getById(string v_Id,string v_svId, string v_users,string language)
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_getById";
            // Four NVarchar2 inputs in argument order, with P_RESULT at index 4.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_Id", OracleDbType.NVarchar2),
                 new OracleParameter("v_svId", OracleDbType.NVarchar2),
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_language", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_Id;
            OracleParams[1].Value = v_svId;
            OracleParams[2].Value = v_users;
            OracleParams[3].Value = language;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
         /// <summary>
         /// Calls news_pkg.svs_news_getByParentId with twelve inputs, ending with code and
         /// isGetChildById. This is the widest of the read calls in this class.
         /// </summary>
         public static DataSet sv_news_getByParentId(string v_Id,string v_svId, string v_users,string v_rowOnePage, string v_seqPage,string isGetContet,string isShow,string type,string channel,string language, string code 
         ,string isGetChildById
         
         )
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_getByParentId";
            // Two C# names differ from the parameters they fill: v_rowOnePage goes to v_rowsOnPay
            // and isGetContet goes to v_isGetContent. P_RESULT is at index 12.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_Id", OracleDbType.NVarchar2),
                 new OracleParameter("v_svId", OracleDbType.NVarchar2),
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2),
                 new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                 new OracleParameter("v_isGetContent", OracleDbType.NVarchar2),
                 new OracleParameter("v_isShow", OracleDbType.NVarchar2),
                 new OracleParameter("v_type", OracleDbType.NVarchar2),
                 new OracleParameter("v_channel", OracleDbType.NVarchar2),
                 new OracleParameter("v_language", OracleDbType.NVarchar2),
                 new OracleParameter("v_code", OracleDbType.NVarchar2),
                 new OracleParameter("v_isGetChildById", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Indexes 0 to 11 follow the argument order one to one. For example, the tenth
            // argument, language, fills OracleParams[9], which is v_language.
            OracleParams[0].Value = v_Id;
            OracleParams[1].Value = v_svId;
            OracleParams[2].Value = v_users;
            OracleParams[3].Value = v_rowOnePage;
            OracleParams[4].Value = v_seqPage;
            OracleParams[5].Value = isGetContet;
            OracleParams[6].Value = isShow;
            OracleParams[7].Value = type;
            OracleParams[8].Value = channel;
            OracleParams[9].Value = language;
            OracleParams[10].Value = code;
            // isGetChildById fills the last input slot, 11, directly before the output cursor.
            OracleParams[11].Value = isGetChildById;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Calls news_pkg.svs_news_getByUsers with seven inputs. Compared with the parent-id call,
        /// it has no v_Id, type, channel, code or isGetChildById.
        /// </summary>
        public static DataSet sv_news_getByUsers(string v_svId, string v_users,string v_rowOnePage, string v_seqPage,string isGetContet,string isShow,string language)
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_getByUsers";
            // Because there is no v_Id ahead of it, v_rowOnePage fills v_rowsOnPay at index 2 here
            // instead of 3. P_RESULT is at index 7.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_svId", OracleDbType.NVarchar2),
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2),
                 new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                 new OracleParameter("v_isGetContent", OracleDbType.NVarchar2),
                 new OracleParameter("v_isShow", OracleDbType.NVarchar2),
                 new OracleParameter("v_language", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_svId;
            OracleParams[1].Value = v_users;
            // As in the parent-id call, v_rowOnePage and v_seqPage go in as strings, with no
            // numeric check in this method.
            OracleParams[2].Value = v_rowOnePage;
            OracleParams[3].Value = v_seqPage;
            OracleParams[4].Value = isGetContet;
            OracleParams[5].Value = isShow;
            OracleParams[6].Value = language;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Calls news_pkg.svs_news_Search with eleven text inputs. The argument proviceId fills the
        /// parameter named v_provinId.
        /// </summary>
        public static DataSet newsSearchProTopDate(string v_svId, string v_users, string proviceId, string topicId, string fromdate, string todate, string v_rowOnePage, string v_seqPage,string isGetContet,string name,string language)
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_Search";
            // The order is v_svId, v_users, v_provinId, v_topicId, the two dates, v_rowsOnPay,
            // v_seqPage, v_isGetContent, v_name and v_language, followed by P_RESULT at index 11.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_svId", OracleDbType.NVarchar2),
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_provinId", OracleDbType.NVarchar2),
                 new OracleParameter("v_topicId", OracleDbType.NVarchar2),
                 new OracleParameter("v_fromDate", OracleDbType.NVarchar2),
                 new OracleParameter("v_toDate", OracleDbType.NVarchar2),
                 new OracleParameter("v_rowsOnPay", OracleDbType.NVarchar2),
                 new OracleParameter("v_seqPage", OracleDbType.NVarchar2),
                 new OracleParameter("v_isGetContent", OracleDbType.NVarchar2),
                 new OracleParameter("v_name", OracleDbType.NVarchar2),
                 new OracleParameter("v_language", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_svId;
            OracleParams[1].Value = v_users;
            OracleParams[2].Value = proviceId;
            OracleParams[3].Value = topicId;
            // fromdate and todate are passed as given. Nothing here checks that one comes before
            // the other or that either is in a particular format.
            OracleParams[4].Value = fromdate;
            OracleParams[5].Value = todate;
            OracleParams[6].Value = v_rowOnePage;
            OracleParams[7].Value = v_seqPage;
            OracleParams[8].Value = isGetContet;
            // name fills v_name at index 9, after the values sent as v_rowsOnPay, v_seqPage and
            // v_isGetContent.
            OracleParams[9].Value = name;
            OracleParams[10].Value = language;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
         /// <summary>
         /// Calls news_pkg.svs_news_getTop with six inputs. top and level are strings sent as v_top
         /// and v_level, with no numeric check here.
         /// </summary>
         public static DataSet newsGetTop(string v_svId, string v_users,string top ,string isGetContet,string level,string language)
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_getTop";
            // Six NVarchar2 inputs in argument order, with P_RESULT at index 6.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_svId", OracleDbType.NVarchar2),
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_top", OracleDbType.NVarchar2),
                 new OracleParameter("v_isGetContent", OracleDbType.NVarchar2),
                 new OracleParameter("v_level", OracleDbType.NVarchar2),
                 new OracleParameter("v_language", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_svId;
            OracleParams[1].Value = v_users;
            OracleParams[2].Value = top;
            OracleParams[3].Value = isGetContet;
            OracleParams[4].Value = level;
            OracleParams[5].Value = language;

            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
         /// <summary>
         /// Calls news_pkg.svs_news_buy. The argument n_serviceid fills v_serviceId, n_news fills
         /// v_newsId, and subserviceCode fills v_subserviceCode.
         /// </summary>
         public static DataSet newsBuy(string v_users,string n_serviceid  ,string n_news, string subserviceCode)
        {
            string procedureName = "";
            procedureName = "news_pkg.svs_news_buy";
            // Four inputs followed by P_RESULT at index 4. The blank line inside the initializer
            // adds no element to the array.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_users", OracleDbType.NVarchar2),
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_newsId", OracleDbType.NVarchar2),
                 new OracleParameter("v_subserviceCode", OracleDbType.NVarchar2),
                
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // The user value goes first at index 0, ahead of the service and news ids. This order
            // differs from argument lists in other methods, such as web_news_get, where the
            // service id leads.
            OracleParams[0].Value = v_users;
            OracleParams[1].Value = n_serviceid;
            OracleParams[2].Value = n_news;
            OracleParams[3].Value = subserviceCode;

            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Calls news_pkg.web_news_insert with five inputs: title, service id, content, v_des and
        /// v_url.
        /// </summary>
        public static DataSet web_news_insert(string v_title,
         string v_serviceId,
         string v_content,
         string v_des,
         string v_url
         )
        {
            string procedureName = "";
            procedureName = "news_pkg.web_news_insert";
            // Only v_content is a Clob; the other four inputs are NVarchar2. P_RESULT is at index
            // 5.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_title", OracleDbType.NVarchar2),
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_content", OracleDbType.Clob),
                 new OracleParameter("v_des", OracleDbType.NVarchar2),
                 new OracleParameter("v_url", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_title;
            OracleParams[1].Value = v_serviceId;
            OracleParams[2].Value = v_content;
            OracleParams[3].Value = v_des;
            OracleParams[4].Value = v_url;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
        /// <summary>
        /// Takes the same five fields as web_news_insert, with v_id placed first and v_type added
        /// last. Each shared field therefore sits one index later than in the insert; for example,
        /// v_content is index 2 there and index 3 here.
        /// </summary>
        public static DataSet web_news_update(string v_id, string v_title,
         string v_serviceId,
         string v_content,
         string v_des,
         string v_url,
         string v_type
         )
        {
            string procedureName = "";
            procedureName = "news_pkg.web_news_update";
            // Seven inputs with P_RESULT at index 7. v_content stays a Clob, as in the insert.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_id", OracleDbType.NVarchar2),
                 new OracleParameter("v_title", OracleDbType.NVarchar2),
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_content", OracleDbType.Clob),
                 new OracleParameter("v_des", OracleDbType.NVarchar2),
                 new OracleParameter("v_url", OracleDbType.NVarchar2),
                  new OracleParameter("v_type", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // v_id occupies index 0, so every index below is one more than its counterpart in
            // web_news_insert.
            OracleParams[0].Value = v_id;
            OracleParams[1].Value = v_title;
            OracleParams[2].Value = v_serviceId;
            OracleParams[3].Value = v_content;
            OracleParams[4].Value = v_des;
            OracleParams[5].Value = v_url;
            OracleParams[6].Value = v_type;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
         /// <summary>
         /// Calls news_pkg.web_news_get with six inputs: service id, v_status, v_date, v_id, top
         /// and v_isGetContent, all sent as NVarchar2.
         /// </summary>
         public static DataSet web_news_get(string v_serviceid, string v_status,string v_date, string v_id,string top,string v_isGetContent)
        {
            string procedureName = "";
            procedureName = "news_pkg.web_news_get";
            // The argument top is sent under the name v_top at index 4. P_RESULT is at index 6.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_serviceId", OracleDbType.NVarchar2),
                 new OracleParameter("v_status", OracleDbType.NVarchar2),
                 new OracleParameter("v_date", OracleDbType.NVarchar2),
                 new OracleParameter("v_id", OracleDbType.NVarchar2),
                 new OracleParameter("v_top", OracleDbType.NVarchar2),
                 new OracleParameter("v_isGetContent", OracleDbType.NVarchar2),
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            OracleParams[0].Value = v_serviceid;
            OracleParams[1].Value = v_status;
            OracleParams[2].Value = v_date;
            OracleParams[3].Value = v_id;
            OracleParams[4].Value = top;
            OracleParams[5].Value = v_isGetContent;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
         /// <summary>
         /// Calls news_pkg.lottery_get with the two string arguments v_tungay and v_denngay. Each
         /// is sent under the same name.
         /// </summary>
         public static DataSet web_lettery_get(string v_tungay , string v_denngay)
        {
            string procedureName = "";
            procedureName = "news_pkg.lottery_get";
            // Two NVarchar2 inputs and P_RESULT at index 2. The blank line before the output adds
            // no element.
            OracleParameter[] OracleParams = new OracleParameter[]
            {
                 new OracleParameter("v_tungay", OracleDbType.NVarchar2),
                 new OracleParameter("v_denngay", OracleDbType.NVarchar2),
                
                new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output)
            };
            // Both values are passed as given, without parsing or formatting, in the same way as
            // the date arguments elsewhere in this class.
            OracleParams[0].Value = v_tungay;
            OracleParams[1].Value = v_denngay;
            return DataAccess.getDataFromProcedure(procedureName, "", OracleParams);
        }
    }
}
