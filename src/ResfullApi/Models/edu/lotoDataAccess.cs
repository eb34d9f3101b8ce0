using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace ResfullApi.Models.edu
{
    public class lotoDataAccess
    {
        public lotoDataAccess() { }

        public static DataSet CATEGORY_GET(string v_users, string n_serviceid, string v_categoryCode)
        {
            string arrFields = "";
            var spName = "edu_pkg.CATEGORY_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_categoryCode", OracleDbType.NVarchar2) { Value = v_categoryCode},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet COURSE_GET(string v_users, string n_serviceid, string v_categoryId)
        {
            string arrFields = "";
            var spName = "edu_pkg.COURSE_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_categoryId", OracleDbType.NVarchar2) { Value = v_categoryId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };
            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet LESSON_GET(string v_users, string n_serviceid, string v_courseId)
        {
            string arrFields = "";
            var spName = "edu_pkg.LESSON_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_courseId", OracleDbType.NVarchar2) { Value = v_courseId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }


        public static DataSet VOCABULARY_GET(string v_users, string n_serviceid, string v_lessonId)
        {
            string arrFields = "";
            var spName = "edu_pkg.VOCABULARY_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_lessonId", OracleDbType.NVarchar2) { Value = v_lessonId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet LISTEN_GET(string v_users, string n_serviceid, string v_lessonId)
        {
            string arrFields = "";
            var spName = "edu_pkg.LISTEN_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_lessonId", OracleDbType.NVarchar2) { Value = v_lessonId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet GRAMMAR_GET(string v_users, string n_serviceid, string v_lessonId)
        {
            string arrFields = "";
            var spName = "edu_pkg.GRAMMAR_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_lessonId", OracleDbType.NVarchar2) { Value = v_lessonId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet GRAMMAR_EX_GET(string v_users, string n_serviceid, string v_grammarId)
        {
            string arrFields = "";
            var spName = "edu_pkg.GRAMMAR_EX_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_grammarId", OracleDbType.NVarchar2) { Value = v_grammarId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet QUESTION_GET(string v_users, string n_serviceid, string v_lessonId)
        {
            string arrFields = "";
            var spName = "edu_pkg.QUESTION_GET";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_lessonId", OracleDbType.NVarchar2) { Value = v_lessonId},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet QUESTION_UPDATE(string v_users, string n_serviceid, string v_lessonId, string v_questionInfo)
        {
            string arrFields = "";
            var spName = "edu_pkg.QUESTION_UPDATE";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_lessonId", OracleDbType.NVarchar2) { Value = v_lessonId},
                        new OracleParameter("v_questionInfo", OracleDbType.NVarchar2) { Value = v_questionInfo},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };
            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet COURSE_BUY(string v_users, string n_serviceid, string n_courseid, string subserviceCode)
        {
            string arrFields = "";
            var spName = "edu_pkg.COURSE_BUY";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) {Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) {Value = n_serviceid},
                        new OracleParameter("v_courseId", OracleDbType.NVarchar2) {Value = n_courseid},
                        new OracleParameter("v_subserviceCode", OracleDbType.NVarchar2) {Value = subserviceCode},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet COURSE_GET_HIS(string v_users, string n_serviceid, string v_categoryCode)
        {
            string arrFields = "";
            var spName = "edu_pkg.COURSE_GET_HIS";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("v_categoryCode", OracleDbType.NVarchar2) { Value = v_categoryCode},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }

        public static DataSet RANKINGE_GET_LIST(string v_users, string n_serviceid)
        {
            string arrFields = "";
            var spName = "edu_pkg.GET_TOP_USER";
            OracleParameter[] dbParams = {
                        new OracleParameter("v_users", OracleDbType.NVarchar2) { Value = v_users},
                        new OracleParameter("v_serviceId", OracleDbType.NVarchar2) { Value = n_serviceid},
                        new OracleParameter("P_RESULT", OracleDbType.RefCursor, ParameterDirection.Output),
                    };

            return DataAccess.getDataFromProcedure(spName, arrFields, dbParams);
        }
        
    }
}
