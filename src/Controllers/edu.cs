/*
 * Serves an education service over HTTP POST: each action reads a JSON body, calls one or more
 * data routines of lotoDataAccess or DataAccess, and copies DataSet rows into response models that
 * are returned with 200 OK. The read actions report status "0" with filled arrays, "1" when the
 * first table is empty and "-1" when anything throws, so callers must check the status field
 * rather than the HTTP code. getLessonOfCategory and getContentOfGrammar read parent rows and
 * query children for each row to build nested trees. buyCourse looks up a charging host for the
 * service and sends a charge request over a socket. It records the purchase only when the reply
 * code is "0", and uses a two-call OTP exchange when the reply is "100". The static logger is the
 * only state shared across requests.
 */
using System;
using System.Linq;
using log4net;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResfullApi.Models;
using static ResfullApi.Models.DataAccess;
using static ResfullApi.Models.edu.lotoDataAccess;

namespace ApiProcess.Controllers
{
    /// <summary>
    /// Routes take the form api/{controller}/{action}/data, so getRanking is reached at
    /// api/edu/getRanking/data.
    /// </summary>
    [Route("api/[controller]/[action]/data")]
    [ApiController]
    public class edu : ControllerBase
    {
        /// <summary>
        /// One log4net logger is shared by every request; it records incoming bodies, database
        /// milestones and the ToString text of each response.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(edu));
        /// <summary>
        /// Builds a three-level tree: one CATEGORY_GET, one COURSE_GET for each category row, and
        /// one LESSON_GET for each course row. With 2 categories of 3 courses each, that is 1 + 2 +
        /// 6 = 9 database calls. Only the top level decides status. An empty child result leaves
        /// LIST_COURSE or LIST_LESSON unassigned instead of changing the status.
        /// </summary>
        [HttpPost]

        public IActionResult getLessonOfCategory([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.LESSONOFCATEGORY mResult = new ResfullApi.Models.edu.LESSONOFCATEGORY();
            // This -1 state is the starting point: the success and no-data branches overwrite it,
            // and the catch sets it again.
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                // A missing key or a JSON null yields an empty or null string here; the checks
                // below cover both through IsNullOrEmpty.
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string categoryID = Convert.ToString(mRequest["categoryCode"]);
                // A blank categoryCode or users becomes "-1" so the query always gets a value;
                // serviceId is forwarded unchanged, even when blank.
                if (string.IsNullOrEmpty(categoryID))
                    categoryID = "-1";
                if (string.IsNullOrEmpty(userName))
                    userName = "-1";
                logger.Info("New request income getLessonOfCategory :" + sendData);
                // Only Tables[0] of the returned DataSet is read at every level of this method.
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.CATEGORY_GET(userName, serviceId, categoryID);
                logger.Info("Call database CATEGORY_GET success:");
                // Zero category rows gives status "1" and no list, rather than status "0" with an
                // empty array.
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "success";
                    // Arrays are sized to the row count, so slot j holds row j and the JSON keeps
                    // the database order.
                    mResult.LIST_CATEGORY = new ResfullApi.Models.edu.CATEGORY[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.CATEGORY sCat = new ResfullApi.Models.edu.CATEGORY();
                        // Each value goes through ToString, so a database NULL (DBNull) becomes an
                        // empty string and every field reaches the client as text. A column name
                        // absent from the result throws, and the request then ends in the catch
                        // with status -1.
                        sCat.ID = dtaResult.Tables[0].Rows[j]["ID"].ToString();
                        sCat.CODE = dtaResult.Tables[0].Rows[j]["CODE"].ToString();
                        sCat.NAME = dtaResult.Tables[0].Rows[j]["NAME"].ToString();
                        sCat.DESCRIPTION = dtaResult.Tables[0].Rows[j]["DESCRIPTION"].ToString();
                        sCat.INTRODUCTION = dtaResult.Tables[0].Rows[j]["INTRODUCTION"].ToString();
                        sCat.ICON_PATH = dtaResult.Tables[0].Rows[j]["ICON_PATH"].ToString();
                        sCat.SERVICE_ID = dtaResult.Tables[0].Rows[j]["SERVICE_ID"].ToString();
                        //get course
                        System.Data.DataSet dtaResult1 = ResfullApi.Models.edu.lotoDataAccess.COURSE_GET(userName, serviceId, dtaResult.Tables[0].Rows[j]["ID"].ToString());
                        // Courses are fetched by the category row's ID, not its CODE, and the
                        // request's user and service are forwarded to this child query as well.
                        if (dtaResult1 != null & dtaResult1.Tables[0].Rows.Count > 0)
                        {
                            // Assigned only when the category has at least one course; otherwise
                            // LIST_COURSE keeps whatever the model gives it by default.
                            sCat.LIST_COURSE = new ResfullApi.Models.edu.COURSE[dtaResult1.Tables[0].Rows.Count];
                            for (int i = 0; i < dtaResult1.Tables[0].Rows.Count; i++)
                            {
                                ResfullApi.Models.edu.COURSE sCourse = new ResfullApi.Models.edu.COURSE();
                                sCourse.ID = dtaResult1.Tables[0].Rows[i]["ID"].ToString();
                                sCourse.CODE = dtaResult1.Tables[0].Rows[i]["CODE"].ToString();
                                sCourse.NAME = dtaResult1.Tables[0].Rows[i]["NAME"].ToString();
                                sCourse.DESCRIPTION = dtaResult1.Tables[0].Rows[i]["DESCRIPTION"].ToString();
                                sCourse.INTRODUCTION = dtaResult1.Tables[0].Rows[i]["INTRODUCTION"].ToString();
                                // The lookups use the lower-case is_learn and expdate and the
                                // LOGO_PAHT spelling exactly as the result set names them;
                                // renaming either side breaks the lookup at run time.
                                sCourse.IS_LEARN = dtaResult1.Tables[0].Rows[i]["is_learn"].ToString();
                                sCourse.EXP_DATE = dtaResult1.Tables[0].Rows[i]["expdate"].ToString();
                                sCourse.ICON_PATH = dtaResult1.Tables[0].Rows[i]["ICON_PATH"].ToString();
                                sCourse.LOGO_PAHT = dtaResult1.Tables[0].Rows[i]["LOGO_PAHT"].ToString();
                                sCourse.CATEGORY_ID = dtaResult1.Tables[0].Rows[i]["CATEGORY_ID"].ToString();
                                //get lesson
                                System.Data.DataSet dtaResult2 = ResfullApi.Models.edu.lotoDataAccess.LESSON_GET(userName, serviceId, dtaResult1.Tables[0].Rows[i]["ID"].ToString());
                                // The lesson query is keyed by the course row's ID, and lessons
                                // are attached only when at least one row comes back.
                                if (dtaResult2 != null & dtaResult2.Tables[0].Rows.Count > 0)
                                {
                                    sCourse.LIST_LESSON = new ResfullApi.Models.edu.LESSON[dtaResult2.Tables[0].Rows.Count];
                                    for (int k = 0; k < dtaResult2.Tables[0].Rows.Count; k++)
                                    {
                                        ResfullApi.Models.edu.LESSON sLesson = new ResfullApi.Models.edu.LESSON();
                                        sLesson.ID = dtaResult2.Tables[0].Rows[k]["ID"].ToString();
                                        sLesson.CODE = dtaResult2.Tables[0].Rows[k]["CODE"].ToString();
                                        sLesson.NAME = dtaResult2.Tables[0].Rows[k]["NAME"].ToString();
                                        sLesson.DESCRIPTION = dtaResult2.Tables[0].Rows[k]["DESCRIPTION"].ToString();
                                        sLesson.INTRODUCTION = dtaResult2.Tables[0].Rows[k]["INTRODUCTION"].ToString();
                                        sLesson.ICON_PATH = dtaResult2.Tables[0].Rows[k]["ICON_PATH"].ToString();
                                        sLesson.LOGO_PAHT = dtaResult2.Tables[0].Rows[k]["LOGO_PAHT"].ToString();
                                        sLesson.COURSE_ID = dtaResult2.Tables[0].Rows[k]["COURSE_ID"].ToString();

                                        // Each lesson lands at the same index as its row in the
                                        // lesson table.
                                        sCourse.LIST_LESSON[k] = sLesson;
                                    }
                                }

                                // The course is stored even when it has no lessons.
                                sCat.LIST_COURSE[i] = sCourse;
                            }
                        }

                        // A category is stored only after all its courses and lessons are filled,
                        // so its subtree is complete before the next category's queries start.
                        mResult.LIST_CATEGORY[j] = sCat;
                    }

                }
                else
                {
                    // Status "1" marks an empty category result, which is distinct from the "-1"
                    // error status.
                    mResult.status = "1";
                    mResult.message = "Nodata";
                }
            }
            catch (Exception ex)
            {
                // A failure in any nested course or lesson query also lands here. LIST_CATEGORY
                // may already be partly filled, and it is returned together with status -1.
                mResult.status = "-1";
                mResult.message = "Err Exception";
            }
            logger.Info("Responase to web: " + mResult.ToString());
            // Every outcome, including an error, is sent as HTTP 200, and the status field carries
            // the result.
            return Ok(mResult);
        }
        /// <summary>
        /// Returns the vocabulary entries of one lesson from a single VOCABULARY_GET call. Each
        /// row's global and local name, description and introduction are mapped, along with its
        /// content, example, spelling and picture fields.
        /// </summary>
        [HttpPost]

        public IActionResult getContentOfVocabulary([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.VOCABULARY_LIST mResult = new ResfullApi.Models.edu.VOCABULARY_LIST();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string lessonId = Convert.ToString(mRequest["lessonId"]);
                // A blank lessonId or users becomes "-1", while serviceId reaches the query as
                // given.
                if (string.IsNullOrEmpty(lessonId))
                    lessonId = "-1";
                if (string.IsNullOrEmpty(userName))
                    userName = "-1";
                logger.Info("New request income getContentOfVocabulary :" + sendData);
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.VOCABULARY_GET(userName, serviceId, lessonId);
                logger.Info("Call database VOCABULARY_GET success:");
                // The success message is "Success" here but "success" in getLessonOfCategory, so
                // clients should rely on the status value.
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "Success";
                    // One slot per row, filled in row order by the loop below.
                    mResult.LIST_VOCABULARY = new ResfullApi.Models.edu.VOCABULARY[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.VOCABULARY sVocabulary = new ResfullApi.Models.edu.VOCABULARY();
                        sVocabulary.ID = dtaResult.Tables[0].Rows[j]["ID"].ToString();
                        sVocabulary.NAME_GLOBAL = dtaResult.Tables[0].Rows[j]["NAME_GLOBAL"].ToString();
                        sVocabulary.NAME_LOCAL = dtaResult.Tables[0].Rows[j]["NAME_LOCAL"].ToString();
                        sVocabulary.DESCRIPTION_GLOBAL = dtaResult.Tables[0].Rows[j]["DESCRIPTION_GLOBAL"].ToString();
                        sVocabulary.DESCRIPTION_LOCAL = dtaResult.Tables[0].Rows[j]["DESCRIPTION_LOCAL"].ToString();
                        sVocabulary.INTRODUCTION_GLOBAL = dtaResult.Tables[0].Rows[j]["INTRODUCTION_GLOBAL"].ToString();
                        sVocabulary.INTRODUCTION_LOCAL = dtaResult.Tables[0].Rows[j]["INTRODUCTION_LOCAL"].ToString();
                        sVocabulary.CONTENT = dtaResult.Tables[0].Rows[j]["CONTENT"].ToString();
                        // CONTENT_TYPE is passed through as text; nothing in this action checks or
                        // interprets it.
                        sVocabulary.CONTENT_TYPE = dtaResult.Tables[0].Rows[j]["CONTENT_TYPE"].ToString();
                        sVocabulary.EXAMPLE = dtaResult.Tables[0].Rows[j]["EXAMPLE"].ToString();
                        sVocabulary.SPELL = dtaResult.Tables[0].Rows[j]["SPELL"].ToString();
                        sVocabulary.PICTURE = dtaResult.Tables[0].Rows[j]["PICTURE"].ToString();
                        sVocabulary.LESSON_ID = dtaResult.Tables[0].Rows[j]["LESSON_ID"].ToString();

                        mResult.LIST_VOCABULARY[j] = sVocabulary;
                    }

                }
                else
                {
                    mResult.status = "1";
                    mResult.message = "No data";
                }
            }
            catch (Exception ex)
            {
                // This catch logs the full exception text, stack trace included, through
                // ex.ToString(); the response still carries only the generic message.
                mResult.status = "-1";
                mResult.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            // Returned as 200 whatever the status.
            return Ok(mResult);
        }

        /// <summary>
        /// Returns the listening items of one lesson through LISTEN_GET. It uses the same "-1"
        /// defaults, status codes and row mapping as the vocabulary action, with one name and
        /// description and separate global and local introductions.
        /// </summary>
        [HttpPost]

        public IActionResult getContentOfListen([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.LISTEN_LIST mResult = new ResfullApi.Models.edu.LISTEN_LIST();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string lessonId = Convert.ToString(mRequest["lessonId"]);
                // The defaults are set in a different order than in the other actions, but the
                // effect is the same: a blank users or lessonId becomes "-1".
                if (string.IsNullOrEmpty(userName))
                    userName = "-1";
                if (string.IsNullOrEmpty(lessonId))
                    lessonId = "-1";
                logger.Info("New request income getContentOfVocabulary :" + sendData);
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.LISTEN_GET(userName, serviceId, lessonId);
                logger.Info("Call database VOCABULARY_GET success:");
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "Success";
                    // The array length equals the row count, so no slot stays empty after the
                    // loop.
                    mResult.LIST_LISTEN = new ResfullApi.Models.edu.LISTEN[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.LISTEN sLISTEN = new ResfullApi.Models.edu.LISTEN();
                        sLISTEN.ID = dtaResult.Tables[0].Rows[j]["ID"].ToString();
                        sLISTEN.NAME = dtaResult.Tables[0].Rows[j]["NAME"].ToString();
                        sLISTEN.DESCRIPTION = dtaResult.Tables[0].Rows[j]["DESCRIPTION"].ToString();
                        sLISTEN.INTRODUCTION_GLOBAL = dtaResult.Tables[0].Rows[j]["INTRODUCTION_GLOBAL"].ToString();
                        sLISTEN.INTRODUCTION_LOCAL = dtaResult.Tables[0].Rows[j]["INTRODUCTION_LOCAL"].ToString();
                        sLISTEN.PICTURE = dtaResult.Tables[0].Rows[j]["PICTURE"].ToString();
                        // CONTENT and CONTENT_TYPE are copied as text, exactly as the query
                        // returns them.
                        sLISTEN.CONTENT = dtaResult.Tables[0].Rows[j]["CONTENT"].ToString();
                        sLISTEN.CONTENT_TYPE = dtaResult.Tables[0].Rows[j]["CONTENT_TYPE"].ToString();
                        sLISTEN.LESSON_ID = dtaResult.Tables[0].Rows[j]["LESSON_ID"].ToString();

                        mResult.LIST_LISTEN[j] = sLISTEN;
                    }

                }
                else
                {
                    mResult.status = "1";
                    mResult.message = "No data";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing column, resets the status to -1 and discards
                // nothing already mapped.
                mResult.status = "-1";
                mResult.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            return Ok(mResult);
        }

        /// <summary>
        /// Returns the grammar topics of one lesson, each with its examples. It makes one
        /// GRAMMAR_GET call and then one GRAMMAR_EX_GET call per topic, keyed by the topic row's
        /// ID, so three topics cost four database calls.
        /// </summary>
        [HttpPost]
        public IActionResult getContentOfGrammar([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.GRAMMAR_LIST mResult = new ResfullApi.Models.edu.GRAMMAR_LIST();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string lessonId = Convert.ToString(mRequest["lessonId"]);
                // Same defaults as the other lesson actions: a blank lessonId or users becomes
                // "-1".
                if (string.IsNullOrEmpty(lessonId))
                    lessonId = "-1";
                if (string.IsNullOrEmpty(userName))
                    userName = "-1";
                logger.Info("New request income getContentOfVocabulary :" + sendData);
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.GRAMMAR_GET(userName, serviceId, lessonId);
                logger.Info("Call database VOCABULARY_GET success:");
                // Only the topic query decides status; example queries never change it.
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "Success";
                    mResult.LIST_GRAMMAR = new ResfullApi.Models.edu.GRAMMAR[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.GRAMMAR sGRAMMAR = new ResfullApi.Models.edu.GRAMMAR();
                        sGRAMMAR.ID = dtaResult.Tables[0].Rows[j]["ID"].ToString();
                        sGRAMMAR.NAME = dtaResult.Tables[0].Rows[j]["NAME"].ToString();
                        sGRAMMAR.DESCRIPTION = dtaResult.Tables[0].Rows[j]["DESCRIPTION"].ToString();
                        sGRAMMAR.INTRODUCTION = dtaResult.Tables[0].Rows[j]["INTRODUCTION"].ToString();
                        sGRAMMAR.PICTURE = dtaResult.Tables[0].Rows[j]["PICTURE"].ToString();
                        sGRAMMAR.LESSON_ID = dtaResult.Tables[0].Rows[j]["LESSON_ID"].ToString();

                        //get grammar_ex
                        System.Data.DataSet dtaResult1 = ResfullApi.Models.edu.lotoDataAccess.GRAMMAR_EX_GET(userName, serviceId, dtaResult.Tables[0].Rows[j]["ID"].ToString());
                        // && short-circuits, so a null example DataSet is never dereferenced, and
                        // the topic is returned without examples.
                        if (dtaResult1 != null && dtaResult1.Tables[0].Rows.Count > 0)
                        {
                            // Assigned only when at least one example row exists.
                            sGRAMMAR.LIST_GRAMMAR_EX = new ResfullApi.Models.edu.GRAMMAR_EX[dtaResult1.Tables[0].Rows.Count];
                            for (int i = 0; i < dtaResult1.Tables[0].Rows.Count; i++)
                            {
                                ResfullApi.Models.edu.GRAMMAR_EX sGRAMMAR_EX = new ResfullApi.Models.edu.GRAMMAR_EX();
                                sGRAMMAR_EX.ID = dtaResult1.Tables[0].Rows[i]["ID"].ToString();
                                sGRAMMAR_EX.NAME = dtaResult1.Tables[0].Rows[i]["NAME"].ToString();
                                sGRAMMAR_EX.DESCRIPTION = dtaResult1.Tables[0].Rows[i]["DESCRIPTION"].ToString();
                                sGRAMMAR_EX.INTRODUCTION = dtaResult1.Tables[0].Rows[i]["INTRODUCTION"].ToString();
                                sGRAMMAR_EX.PICTURE = dtaResult1.Tables[0].Rows[i]["PICTURE"].ToString();
                                sGRAMMAR_EX.CONTENT = dtaResult1.Tables[0].Rows[i]["CONTENT"].ToString();
                                sGRAMMAR_EX.CONTENT_TYPE = dtaResult1.Tables[0].Rows[i]["CONTENT_TYPE"].ToString();
                                sGRAMMAR_EX.GRAMMAR_ID = dtaResult1.Tables[0].Rows[i]["GRAMMAR_ID"].ToString();

                                // Each example keeps its row position within its topic.
                                sGRAMMAR.LIST_GRAMMAR_EX[i] = sGRAMMAR_EX;
                            }
                        }
                        // The topic is stored whether or not it has examples.
                        mResult.LIST_GRAMMAR[j] = sGRAMMAR;
                    }

                }
                else
                {
                    mResult.status = "1";
                    mResult.message = "No data";
                }
            }
            catch (Exception ex)
            {
                mResult.status = "-1";
                mResult.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            return Ok(mResult);
        }

        /// <summary>
        /// Returns the questions of one lesson from QUESTION_GET. Each question carries its text
        /// fields, QUESTION_TYPE, ANSWER_TRUE and four answer option fields, and each option is
        /// empty when its column is NULL.
        /// </summary>
        [HttpPost]
        public IActionResult getContentOfQuestion([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.QUESTION_LIST mResult = new ResfullApi.Models.edu.QUESTION_LIST();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string lessonId = Convert.ToString(mRequest["lessonId"]);
                // A blank lessonId or users becomes "-1" before the query, as in the other lesson
                // actions.
                if (string.IsNullOrEmpty(lessonId))
                    lessonId = "-1";
                if (string.IsNullOrEmpty(userName))
                    userName = "-1";
                logger.Info("New request income getContentOfQuestion :" + sendData);
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.QUESTION_GET(userName, serviceId, lessonId);
                logger.Info("Call database VOCABULARY_GET success:");
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "Success";
                    mResult.LIST_QUESTION = new ResfullApi.Models.edu.QUESTION[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.QUESTION sQUESTION = new ResfullApi.Models.edu.QUESTION();
                        sQUESTION.ID = dtaResult.Tables[0].Rows[j]["ID"].ToString();
                        sQUESTION.NAME = dtaResult.Tables[0].Rows[j]["NAME"].ToString();
                        sQUESTION.DESCRIPTION = dtaResult.Tables[0].Rows[j]["DESCRIPTION"].ToString();
                        sQUESTION.ICON_PATH = dtaResult.Tables[0].Rows[j]["ICON_PATH"].ToString();
                        sQUESTION.CONTENT = dtaResult.Tables[0].Rows[j]["CONTENT"].ToString();
                        sQUESTION.CONTENT_TYPE = dtaResult.Tables[0].Rows[j]["CONTENT_TYPE"].ToString();
                        sQUESTION.QUESTION_TYPE = dtaResult.Tables[0].Rows[j]["QUESTION_TYPE"].ToString();
                        // ANSWER_TRUE goes to the client in each question, alongside the four
                        // options.
                        sQUESTION.ANSWER_TRUE = dtaResult.Tables[0].Rows[j]["ANSWER_TRUE"].ToString();
                        sQUESTION.ANSWER1 = dtaResult.Tables[0].Rows[j]["ANSWER1"].ToString();
                        sQUESTION.ANSWER2 = dtaResult.Tables[0].Rows[j]["ANSWER2"].ToString();
                        sQUESTION.ANSWER3 = dtaResult.Tables[0].Rows[j]["ANSWER3"].ToString();
                        sQUESTION.ANSWER4 = dtaResult.Tables[0].Rows[j]["ANSWER4"].ToString();
                        // Each question is stored at the index of its row.
                        mResult.LIST_QUESTION[j] = sQUESTION;
                    }

                }
                else
                {
                    mResult.status = "1";
                    mResult.message = "No data";
                }
            }
            catch (Exception ex)
            {
                mResult.status = "-1";
                mResult.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            return Ok(mResult);
        }

        /// <summary>
        /// Records a user's answers for one lesson. The typed ANSWER_RESULT body is flattened into
        /// one delimited string and passed to QUESTION_UPDATE, and the first row it returns
        /// supplies status and message as-is.
        /// </summary>
        [HttpPost]
        public IActionResult getAnsweerOfQuestion([FromBody] dynamic sendData)
        {
            ResfullApi.Models.responseObjUtil mResult = new ResfullApi.Models.responseObjUtil();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                ResfullApi.Models.edu.ANSWER_RESULT mRequest = JsonConvert.DeserializeObject<ResfullApi.Models.edu.ANSWER_RESULT>(sendData.ToString());
                // The body is bound to the ANSWER_RESULT model rather than read as a JObject, so
                // the accepted fields are that model's properties.
                logger.Info("New request income getAnsweerOfQuestion :" + mRequest.ToString());
                string lessonId = mRequest.LESSON_ID;
                // aList stays empty when ANSWER_LIST has no entries, and QUESTION_UPDATE then
                // receives an empty string. A missing ANSWER_LIST is null, so reading its Length
                // throws and the request ends in the catch.
                string aList = "";
                if (mRequest.ANSWER_LIST.Length > 0)
                {
                    for (int i = 0; i < mRequest.ANSWER_LIST.Length; i++)
                    {
                        ResfullApi.Models.edu.ANSWER detail = mRequest.ANSWER_LIST[i];
                        // Each answer becomes QUESTION_ID;ANSWERS;RESULT;TIME, and answers are
                        // joined by $ with no leading separator. For example, the answers (5, "A",
                        // 1, 12) and (6, "C", 0, 8) produce "5;A;1;12$6;C;0;8". Values are
                        // inserted without escaping.
                        if (i == 0)
                            aList = detail.QUESTION_ID + ";" + detail.ANSWERS + ";" + detail.RESULT + ";" + detail.TIME;
                        else
                            aList = aList + "$" + detail.QUESTION_ID + ";" + detail.ANSWERS + ";" + detail.RESULT + ";" + detail.TIME;
                    }
                }
                // users and serviceId come straight from the model, without the "-1" defaults used
                // by the read actions.
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.QUESTION_UPDATE(mRequest.users, mRequest.serviceId, lessonId, aList);
                logger.Info("Call database QUESTION_UPDATE success:");
                // When no row comes back, status stays -1 with "Err unknow"; otherwise the
                // database decides both fields.
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = dtaResult.Tables[0].Rows[0]["status"].ToString();
                    mResult.message = dtaResult.Tables[0].Rows[0]["message"].ToString();

                }
               
            }
            catch (Exception ex)
            {
                // The catch only logs. The response keeps its starting -1 values unless fields
                // were already copied from the database row before the failure.
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            return Ok(mResult);
        }

        /// <summary>
        /// Buys a course for the caller. It looks up the charging host for serviceId, sends a
        /// URL-encoded charge request over a socket, and records the purchase with COURSE_BUY only
        /// on reply code "0". Reply "100" means an OTP was sent, and the client calls again with
        /// that otp and the returned requestId. The other reply codes checked below map to statuses
        /// -12 through -15, and any other code maps to -10.
        /// </summary>
        public IActionResult buyCourse([FromBody] dynamic sendData)
        {
            CommonObj.model.mpsResponseEx mResult = new CommonObj.model.mpsResponseEx();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            logger.Info("New request income buyCourse :" + sendData);
            // add info for mps call

            string mosp_Ip = "127.0.0.1";
            // Both connection values are replaced from the database row before the socket call. If
            // the lookup throws first, the catch is reached and these initial values are never
            // used.
            string mosp_port = "0000";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string courseId = Convert.ToString(mRequest["courseId"]);
                string codeBuy = Convert.ToString(mRequest["codeBuy"]);
                // The user name doubles as the subscriber number sent to the charging host and to
                // COURSE_BUY.
                string MSISDN = userName;
                string requestId = Convert.ToString(mRequest["requestId"]);
                string otp = Convert.ToString(mRequest["otp"]);
                // A missing courseId, requestId or otp becomes "-1"; after a status 100 reply, the
                // second call is expected to carry the real requestId and otp.
                if (string.IsNullOrEmpty(courseId))
                    courseId = "-1";
                if (string.IsNullOrEmpty(requestId))
                    requestId = "-1";
                if (string.IsNullOrEmpty(otp))
                    otp = "-1";

                // The host is chosen by serviceId. Row 0 is read without a row check, so a service
                // with no row throws and the action returns the initial -1.
                System.Data.DataSet dtaResult = ResfullApi.Models.DataAccess.MPS_GET_BY_ID(serviceId);

                //get ip port mps from db
                mosp_Ip = dtaResult.Tables[0].Rows[0]["MPS_IP"].ToString();
                // Convert.ToInt32 throws on a non-numeric port, which also ends in the catch with
                // status -1.
                mosp_port = dtaResult.Tables[0].Rows[0]["MPS_PORT"].ToString();

                logger.Info("Start call charg money");
                // Builds key=value pairs joined by &. Each value is percent-escaped, so an & or =
                // inside a value cannot split a pair, and a null MSISDN, serviceId or codeBuy
                // becomes an empty value. For example, requestId -1, msisdn u1, otp -1, serviceid
                // 3 and an empty codeBuy give
                // requestId=-1&msisdn=u1&otp=-1&serviceid=3&subServiceCode=. courseId is not part
                // of this request; only codeBuy identifies what is charged.
                string extendinfo = "requestId=" + Uri.EscapeDataString(requestId) + "&msisdn=" + Uri.EscapeDataString(MSISDN ?? string.Empty) + "&otp=" + Uri.EscapeDataString(otp) + "&serviceid=" + Uri.EscapeDataString(serviceId ?? string.Empty)+ "&subServiceCode=" + Uri.EscapeDataString(codeBuy ?? string.Empty);
                logger.Info("Request call charge: " + extendinfo);
                // SocketUnSyn returns the host's reply as text, which is then deserialized as JSON
                // into mpsResponse.
                string result_mps = ResfullApi.Models.Common.SocketUnSyn(extendinfo, mosp_Ip, Convert.ToInt32(mosp_port), 12000);
                logger.Info("Result call charge: " + result_mps);
                // A reply that deserializes to null or fails to parse ends in the catch with
                // status -1, even though the charge request was already sent.
                CommonObj.model.mpsResponse mpsResult = JsonConvert.DeserializeObject<CommonObj.model.mpsResponse>(result_mps);
                // Reply codes are compared as exact strings, and the purchase is written only
                // after a "0" reply.
                if (mpsResult.responseCode == "0")
                {
                    logger.Info("charge money success :");
                    System.Data.DataSet responseInsertCoure = ResfullApi.Models.edu.lotoDataAccess.COURSE_BUY(MSISDN, serviceId, courseId, codeBuy);
                    logger.Info("Call database COURSE_BUY success:");
                    // If COURSE_BUY returns no row, control leaves these blocks and reaches the
                    // final return with the initial -1 status, even though the charge reply was
                    // "0".
                    if (responseInsertCoure != null & responseInsertCoure.Tables[0].Rows.Count > 0)
                    {
                        mResult.status = responseInsertCoure.Tables[0].Rows[0]["status"].ToString();
                        mResult.message = responseInsertCoure.Tables[0].Rows[0]["message"].ToString();
                        // The charging host's requestID is echoed back with the database status
                        // and message.
                        mResult.requestId = mpsResult.requestID;
                        return Ok(mResult);
                    }

                }
                else
                {
                    if (mpsResult.responseCode == "100")//send OTP
                    {
                        // Status 100 is the only outcome that expects a follow-up call: the client
                        // repeats this action with the OTP and this requestId to finish the
                        // purchase.
                        mResult.status = "100";
                        mResult.message = "Send OTP success to user, pls send this function with OTP & requestID agian for finsh";
                        mResult.requestId = mpsResult.requestID;
                        return Ok(mResult);
                    }

                    else if (mpsResult.responseCode == "401")
                    {
                        // The remaining reply codes map as follows: 401 gives -12, 415 gives -13,
                        // 416 gives -14 and 417 gives -15. None of these branches records a
                        // purchase or returns a requestId.
                        mResult.status = "-12";
                        mResult.message = "Not enough money ";

                        return Ok(mResult);
                    }
                    else if (mpsResult.responseCode == "415")
                    {

                        mResult.status = "-13";
                        mResult.message = "Invalid OTP code";

                        return Ok(mResult);
                    }
                    else if (mpsResult.responseCode == "416")
                    {

                        mResult.status = "-14";
                        mResult.message = "Incorrect OTP code/ OTP code expired";

                        return Ok(mResult);
                    }
                    else if (mpsResult.responseCode == "417")
                    {

                        mResult.status = "-15";
                        mResult.message = "Confirm OTP via USSD time out";

                        return Ok(mResult);
                    }

                    else
                    {
                        // Any other reply code, including a null responseCode, gives -10.
                        mResult.status = "-10";
                        mResult.message = "System err";

                        return Ok(mResult);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the response keeps -1, "Err unknow" and no
                // requestId.
                logger.Info("Err:" + ex.ToString());
            }
            // Reached only after an exception or when COURSE_BUY returned no row.
            return Ok(mResult);

        }


        /// <summary>
        /// Returns the user's course history with the progress columns TOTAL_LESSON,
        /// TOTAL_LESSON_LEARN and PERCENT, all copied as text. No request field gets a default
        /// here, so a missing categoryCode or users reaches COURSE_GET_HIS as null or empty.
        /// </summary>
        [HttpPost]
        public IActionResult getCourseHis([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.COURSE_HIS_LIST mResult = new ResfullApi.Models.edu.COURSE_HIS_LIST();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                string categoryID = Convert.ToString(mRequest["categoryCode"]);
                logger.Info("New request income getCourseHis :" + sendData);
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.COURSE_GET_HIS(userName, serviceId, categoryID);
                logger.Info("Call database COURSE_GET_HIS success:");
                // An empty history gives status "1" instead of an empty list.
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "Success";
                    mResult.LIST_COURSE_HIS = new ResfullApi.Models.edu.COURSE_HIS[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.COURSE_HIS sCourseHis = new ResfullApi.Models.edu.COURSE_HIS();
                        sCourseHis.ID = dtaResult.Tables[0].Rows[j]["ID"].ToString();
                        sCourseHis.CODE = dtaResult.Tables[0].Rows[j]["CODE"].ToString();
                        sCourseHis.NAME = dtaResult.Tables[0].Rows[j]["NAME"].ToString();
                        sCourseHis.DESCRIPTION = dtaResult.Tables[0].Rows[j]["DESCRIPTION"].ToString();
                        sCourseHis.INTRODUCTION = dtaResult.Tables[0].Rows[j]["INTRODUCTION"].ToString();
                        sCourseHis.IS_LEARN = dtaResult.Tables[0].Rows[j]["is_learn"].ToString();
                        sCourseHis.EXP_DATE = dtaResult.Tables[0].Rows[j]["expdate"].ToString();
                        sCourseHis.ICON_PATH = dtaResult.Tables[0].Rows[j]["ICON_PATH"].ToString();
                        sCourseHis.LOGO_PAHT = dtaResult.Tables[0].Rows[j]["LOGO_PAHT"].ToString();
                        sCourseHis.CATEGORY_ID = dtaResult.Tables[0].Rows[j]["CATEGORY_ID"].ToString();
                        sCourseHis.TOTAL_LESSON = dtaResult.Tables[0].Rows[j]["TOTAL_LESSON"].ToString();
                        sCourseHis.TOTAL_LESSON_LEARN = dtaResult.Tables[0].Rows[j]["TOTAL_LESSON_LEARN"].ToString();
                        // PERCENT is taken from the query result as-is; nothing here derives it
                        // from the two totals.
                        sCourseHis.PERCENT = dtaResult.Tables[0].Rows[j]["PERCENT"].ToString();
                        

                        mResult.LIST_COURSE_HIS[j] = sCourseHis;
                    }

                }
                else
                {
                    mResult.status = "1";
                    mResult.message = "No data";
                }
            }
            catch (Exception ex)
            {
                mResult.status = "-1";
                mResult.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            return Ok(mResult);
        }
        /// <summary>
        /// Returns the ranking list from RANKINGE_GET_LIST using only users and serviceId, neither
        /// of them defaulted. Rows keep the query's order, and SEQ and TOTAL_SCORE are passed as
        /// text, so any ordering by score comes from the query.
        /// </summary>
        [HttpPost]
        public IActionResult getRanking([FromBody] dynamic sendData)
        {
            ResfullApi.Models.edu.RANKING_LIST mResult = new ResfullApi.Models.edu.RANKING_LIST();
            mResult.status = "-1";
            mResult.message = "Err unknow";
            try
            {
                //check field in JSON request
                dynamic mRequest = JObject.Parse(sendData.ToString());
                string userName = Convert.ToString(mRequest["users"]);
                string serviceId = Convert.ToString(mRequest["serviceId"]);
                logger.Info("New request income getRanking :" + sendData);
                System.Data.DataSet dtaResult = ResfullApi.Models.edu.lotoDataAccess.RANKINGE_GET_LIST(userName, serviceId);
                logger.Info("Call database RANKINGE_GET_LIST success:");
                if (dtaResult != null & dtaResult.Tables[0].Rows.Count > 0)
                {
                    mResult.status = "0";
                    mResult.message = "Success";
                    mResult.LIST_RANKING = new ResfullApi.Models.edu.RANKING[dtaResult.Tables[0].Rows.Count];
                    for (int j = 0; j < dtaResult.Tables[0].Rows.Count; j++)
                    {
                        ResfullApi.Models.edu.RANKING sRankin = new ResfullApi.Models.edu.RANKING();
                        sRankin.SEQ = dtaResult.Tables[0].Rows[j]["SEQ"].ToString();
                        sRankin.USERS_ID = dtaResult.Tables[0].Rows[j]["USERS_ID"].ToString();
                        sRankin.USERS = dtaResult.Tables[0].Rows[j]["USERS"].ToString();
                        // Each entry carries the MSISDN, FULLNAME, BIRTHDAY and PICTURE of a
                        // ranked user exactly as the query returns them.
                        sRankin.MSISDN = dtaResult.Tables[0].Rows[j]["MSISDN"].ToString();
                        sRankin.SERVICE_ID = dtaResult.Tables[0].Rows[j]["SERVICE_ID"].ToString();
                        sRankin.FULLNAME = dtaResult.Tables[0].Rows[j]["FULLNAME"].ToString();
                        sRankin.BIRTHDAY = dtaResult.Tables[0].Rows[j]["BIRTHDAY"].ToString();
                        sRankin.PICTURE = dtaResult.Tables[0].Rows[j]["PICTURE"].ToString();
                        sRankin.TOTAL_SCORE = dtaResult.Tables[0].Rows[j]["TOTAL_SCORE"].ToString();
                        mResult.LIST_RANKING[j] = sRankin;
                    }

                }
                else
                {
                    mResult.status = "1";
                    mResult.message = "No data";
                }
            }
            catch (Exception ex)
            {
                // A failure in any row's mapping gives -1, and entries already filled stay in
                // LIST_RANKING.
                mResult.status = "-1";
                mResult.message = "Err unknow";
                logger.Info("Err:" + ex.ToString());
            }
            logger.Info("Responase to web: " + mResult.ToString());
            // Returned as 200 in every case; the status distinguishes success (0), no data (1) and
            // error (-1).
            return Ok(mResult);
        }
    }
}
