/*
 * Builds a database connection string from the chosen data source, the chosen provider and the
 * text typed into one control, and tests that string by opening a connection of the provider's
 * connection type. The result, along with a message label placed over that same control, drives
 * the server-information step of the login wizard. A flag member is raised for the whole
 * connection test and is lowered in a finally block, so it is reset even when the test throws. The
 * IWizardStep members return fields of the step or pass each call on to a private method. Their
 * results are what the wizard shell reads to enable buttons and to move between steps.
 */
#region 命名空间
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;
#endregion

using Telremex.Data.VSPEditor90.DbProviders;

namespace Telremex.Data.VSPEditor90.Controls.Wizards
{
    /// <summary>
    /// 登录数据库向导类。
    /// </summary>
    partial class LoginWizard : Telremex.Data.VSPEditor.Controls.Wizard
    {
        #region 视图类
        /// <summary>
        /// 登录数据库向导“服务器信息”类。
        /// </summary>
        partial class ServerInfoStep : Telremex.Data.VSPEditor.Controls.IWizardStep
        {
            #region 数据类
            /// <summary>
            /// 服务器信息数据类。
            /// </summary>
            private class DataClass
            {
                #region 公共字段
                /// <summary>
                /// 数据源类型。
                /// </summary>
                public DataSource Source;
                /// <summary>
                /// 提供程序类型。
                /// </summary>
                public DataProvider Provider;
                /// <summary>
                /// 连接字符串。
                /// </summary>
                public string ConnectionString = string.Empty;
                #endregion

                #region 构造方法
                /// <summary>
                /// 构造方法。
                /// </summary>
                public DataClass()
                { }

                /// <summary>
                /// 构造方法。
                /// </summary>
                /// <param name="source">数据源类型。</param>
                /// <param name="provider">数据提供程序类型。</param>
                /// <param name="connectionString">连接字符串。</param>
                public DataClass(DataSource source, DataProvider provider,
                    string connectionString)
                {
                    // Stores the three values exactly as given, so passing null for
                    // connectionString replaces the empty-string default with null.
                    Source = source;
                    Provider = provider;
                    ConnectionString = connectionString;
                }
                #endregion
            }
            #endregion

            #region 私有方法
            /// <summary>
            /// 测试连接字符串。
            /// </summary>
            /// <param name="source">数据源类型。</param>
            /// <param name="provider">数据提供程序类型。</param>
            /// <param name="connectionString">连接字符串。</param>
            /// <returns>连接成功返回 true。</returns>
            private bool TestConnection(DataSource source, DataProvider provider,
                string connectionString)
            {
                // Starts as false so that every path that skips the open attempt returns false.
                // These paths are a null provider, an empty connection string, or a created object
                // that is not a DbConnection.
                bool succeeded = false;
                // This flag is raised before any work starts, and the outer finally lowers it
                // again. Exceptions that the inner catch does not handle, such as those from
                // ReportProgress or Activator.CreateInstance, still reach the caller, but only
                // after the flag has been reset.
                x127kìº6396ÕªÌ463_GšúÓ63þ36m14EJ639425uñWYy13586313Œæoip524Ò63263ørx236319b45636363r639í637b = true;
                try
                {
                    // Reports progress 0 with a waiting message before the connection attempt,
                    // which may block for a long time.
                    VÜx63F63ß63MGB63îs63dÛí928g25E25ñë633Š63456326342113636359K2ÿ46211639125C937Ô3963ÉJê2863ÎÑ17N63.ReportProgress(0, "Re-test connection string, please wait...");
                    // Both checks are needed: the provider supplies the connection type, and an
                    // empty string would give nothing to open.
                    if (provider != null && !string.IsNullOrEmpty(connectionString))
                    {
                        // Activator.CreateInstance uses the type's public parameterless
                        // constructor, and the "as" cast yields null for a type that does not
                        // derive from DbConnection, which skips the test.
                        DbConnection connection = Activator.CreateInstance(provider.TargetConnectionType) as DbConnection;
                        if (connection != null)
                        {
                            try
                            {
                                try
                                {
                                    // Setting a malformed string can throw here, and the catch
                                    // below turns that into a false result instead of an
                                    // exception.
                                    connection.ConnectionString = connectionString;
                                    // A newly created connection is normally Closed, so this opens
                                    // it once and does not call Open on a connection that is
                                    // already open.
                                    if (connection.State == ConnectionState.Closed)
                                    {
                                        connection.Open();
                                    }
                                    // Records the server that the open connection reports, and
                                    // does so only after Open has succeeded.
                                    x15330µ94Å35e1263Màá1592ìÙogÛ63Ðù38Iÿ33ûVÍ58ß17Ö63r60ç63ñ25L63Ê3g16þÂ6363459634ÂŒGsV636363 = connection.DataSource;
                                    // For the provider in the first comparison, or for the source
                                    // and provider pair in the second, the database name comes
                                    // from a helper that parses the connection string. Every other
                                    // provider reads connection.Database from the live connection.
                                    if (T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.x1994óy63h2063ú22îê41633426363663Ü62Jø636325xâkLh43pû263íX4634TOK94632ïaìÄß63ºè6312663äO17ä == provider
                                        || (e1261313ç3663L4B12732qñ937v12M2258püö4512763É3636363Îf27a2ª3658kÕ9492ut_4796xt4Öý63ä639Iž63ü63Ä.x346391263ß636363126I63o636363331763Rƒ337ßn6344ööÎ136363ö63273ÃÆfôwJ123e63e6142ýÙ1512NãÆ6363ÁÈø38ïU == source
                                            && T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.x14C6363636363ø432410ê6018Gç63íRŽò6363è10Ê712793æ63µ63ä11634646hK6393634663ó863û63då63å63H44Í6U12663636 == provider))
                                    {
                                        x41Úâ6363M63g6361ã6363À9138æ126Är631463ôOw126øJHPÖ31k6340ŠüÆè18Ü75381860ÇQôZ17ÁypÞžèÈoÇ14úw = x63632ÐÎ124žµøGŽ602230Ü6319Nô8J63ã27µ6363Þ3333AAÍdÎ63ñ63o16x6363Êõ632043Þ94126Î61õ6363ƒ863ù632120º.ò1BK46Ø63Ž40ª63126Ò26V62063420h636363sñ8JznË26Î42ñ9ú1276163Z63113xz63ÐÂ6363N1511f638144159ÙqG18(connectionString);
                                    }
                                    else
                                    {
                                        x41Úâ6363M63g6361ã6363À9138æ126Är631463ôOw126øJHPÖ31k6340ŠüÆè18Ü75381860ÇQôZ17ÁypÞžèÈoÇ14úw = connection.Database;
                                    }
                                    // Reached only if setting the string, opening and reading the
                                    // values all completed without throwing.
                                    succeeded = true;
                                }
                                catch
                                {
                                    // Catches every exception from the string assignment, Open or
                                    // the helper, so a bad server, bad credentials or a malformed
                                    // string all give false.
                                    succeeded = false;
                                }
                            }
                            finally
                            {
                                // Disposes the connection on success and on failure alike, so the
                                // test never keeps a connection open after it returns.
                                connection.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    x127kìº6396ÕªÌ463_GšúÓ63þ36m14EJ639425uñWYy13586313Œæoip524Ò63263ørx236319b45636363r639í637b = false;
                }
                // True only when the connection opened and the values were recorded. In every
                // other case the recorded values keep whatever they held before.
                return succeeded;
            }

            /// <summary>
            /// 根据所选数据源和提供程序生成连接字符串。
            /// </summary>
            /// <returns>连接字符串，服务器为空时返回空字符串。</returns>
            private string BuildConnectionString()
            {
                // Empty text leads straight to the string.Empty return at the end. The checks
                // below run in order and the first match wins, so their order decides which
                // builder handles an item that could match more than one check.
                if (!string.IsNullOrEmpty(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text))
                {
                    // The static value is on the left of Equals, so a null SelectedItem simply
                    // fails the comparison.
                    if (DataProvider.SqlDataProvider.Equals(x63êCBHçÓœi24òIí40ËPV63x63µÑHÚ6063N63åU633059Bì4Ÿ4ØN6334È2163636322632263639326óœ4763Òª6363N63.SelectedItem))
                    {
                        // Every builder receives the typed text and the same second argument. That
                        // argument is the member that the Dialog property also returns.
                        return ï6363406333FJa6360yº124kÐ63yßM_69iÀ2663r5ïÄX104463øNÉ63ÀD6363LäÆŒ63a634241Ö63Ô63Æ63a4213225931.x6363mú634224H6314636317ë63fz12412603063ÔÝ91191633Í6338606320ÐC283063ÐüÔé63ÛºÑªÐ19o30226363G63þ_â12Õø63(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text, µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763.ÞÜêYôìÀ93ö63GûI123z91Zr63éà0Ú63àä1841l16360ÿ45257ð8c91À63X18Í63ö63631256363ðñÏ96293L6394634);
                    }
                    // The null check is needed because Equals is called on this member. Without
                    // it, an unset member would throw NullReferenceException instead of being
                    // skipped.
                    if (T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.x43À6331Ý59446363tcÖQÚ60dÅ63Ù58Ï13Më464563àX1193263Ö1863ÂV0ùÎIR6314ÊoMiÖŒ463äbC63ïÙ1232Kùï != null
                        && T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.x43À6331Ý59446363tcÖQÚ60dÅ63Ù58Ï13Më464563àX1193263Ö1863ÂV0ùÎIR6314ÊoMiÖŒ463äbC63ïÙ1232Kùï.Equals(x63êCBHçÓœi24òIí40ËPV63x63µÑHÚ6063N63åU633059Bì4Ÿ4ØN6334È2163636322632263639326óœ4763Òª6363N63.SelectedItem))
                    {
                        return RãÙœ63Ë63XÎ63e63O63163pÈz37Í6363È63Åk63µ631813Ã28793õ93Höc1Ða63636363ÌßÔo28ÿ6323I636327rûfÅ.R6343612ZË063üö63æ4z63IE9fÝM4Ó17þ346391Š93963123Úoj63y63ŠFu444419yfõ63ò636326f5W125468LSÚ63(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text, µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763.ÞÜêYôìÀ93ö63GûI123z91Zr63éà0Ú63àä1841l16360ÿ45257ð8c91À63X18Í63ö63631256363ðñÏ96293L6394634);
                    }
                    if (T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.x1994óy63h2063ú22îê41633426363663Ü62Jø636325xâkLh43pû263íX4634TOK94632ïaìÄß63ºè6312663äO17ä != null
                        && T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.x1994óy63h2063ú22îê41633426363663Ü62Jø636325xâkLh43pû263íX4634TOK94632ïaìÄß63ºè6312663äO17ä.Equals(x63êCBHçÓœi24òIí40ËPV63x63µÑHÚ6063N63åU633059Bì4Ÿ4ØN6334È2163636322632263639326óœ4763Òª6363N63.SelectedItem))
                    {
                        return x63632ÐÎ124žµøGŽ602230Ü6319Nô8J63ã27µ6363Þ3333AAÍdÎ63ñ63o16x6363Êõ632043Þ94126Î61õ6363ƒ863ù632120º.ú633163oEîH639363êÙ6212543ŒÙûIÃóH9423Èè3363å63å39œ18ª45ýcÃðßG306352463632i36363127ÊÍÀp2s17Eu(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text, µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763.ÞÜêYôìÀ93ö63GûI123z91Zr63éà0Ú63àä1841l16360ÿ45257ð8c91À63X18Í63ö63631256363ðñÏ96293L6394634);
                    }
                    if (T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.í9106363ëK63Ö6381663òY43i63îî6314636363321633N63É2Q413203Ã6346È63Ùcx3636336363Ì4636386336ÔÒŒ8 != null
                        && T63h8e40ðÿêÐ6363åc25P63áâ229Â92636347Páã9õ6317íïõÄæ37xú33312393459Í6260ÿ39ƒ0e632643m463cã41.í9106363ëK63Ö6381663òY43i63îî6314636363321633N63É2Q413203Ã6346È63Ùcx3636336363Ì4636386336ÔÒŒ8.Equals(x63êCBHçÓœi24òIí40ËPV63x63µÑHÚ6063N63åU633059Bì4Ÿ4ØN6334È2163636322632263639326óœ4763Òª6363N63.SelectedItem))
                    {
                        return â633Çs1256363J6363ŠÆÿ39ÑËkÝAu636363ø11G63G9296S33g63ŠÊû766363û63636363WndhçÑl6363èN63šïaVs.x63Žïz3920g1236363xé9363ën19446363s63x1266363Hž63Žó63P636396336363636325xG63632063r63936363Ãgz6311õ4263Fƒ(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text, µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763.ÞÜêYôìÀ93ö63GûI123z91Zr63éà0Ú63àä1841l16360ÿ45257ð8c91À63X18Í63ö63631256363ðñÏ96293L6394634);
                    }
                    // Reached only when no provider check matched. This check looks at the data
                    // source selection instead of the provider selection.
                    if (DataSource.SqlDataSource.Equals(Ý63qR1842xÛ63þ63123ô463fÖîýÔ1731Aj6363163ê43l0Ìj92ÕäÔ636363áš63û66329635863SŠ63f63Ãh62uÙWµœ.SelectedItem))
                    {
                        return ï6363406333FJa6360yº124kÐ63yßM_69iÀ2663r5ïÄX104463øNÉ63ÀD6363LäÆŒ63a634241Ö63Ô63Æ63a4213225931.x6363mú634224H6314636317ë63fz12412603063ÔÝ91191633Í6338606320ÐC283063ÐüÔé63ÛºÑªÐ19o30226363G63þ_â12Õø63(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text, µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763.ÞÜêYôìÀ93ö63GûI123z91Zr63éà0Ú63àä1841l16360ÿ45257ð8c91À63X18Í63ö63631256363ðñÏ96293L6394634);
                    }
                    // Fallback for any selection that matched none of the checks above. It uses
                    // the same builder as the third provider check, so unknown selections are
                    // treated like that provider.
                    return x63632ÐÎ124žµøGŽ602230Ü6319Nô8J63ã27µ6363Þ3333AAÍdÎ63ñ63o16x6363Êõ632043Þ94126Î61õ6363ƒ863ù632120º.ú633163oEîH639363êÙ6212543ŒÙûIÃóH9423Èè3363å63å39œ18ª45ýcÃðßG306352463632i36363127ÊÍÀp2s17Eu(tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Text, µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763.ÞÜêYôìÀ93ö63GûI123z91Zr63éà0Ú63àä1841l16360ÿ45257ð8c91À63X18Í63ö63631256363ðñÏ96293L6394634);
                }
                return string.Empty;
            }

            /// <summary>
            /// 在服务器文本框上显示提示信息。
            /// </summary>
            /// <param name="message">提示信息。</param>
            private void ShowMessage(string message)
            {
                // AutoSize is switched on and the text is set first, so the label measures its
                // natural width before that width is compared.
                wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.AutoSize = true;
                wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Text = message;
                // The label switches to a fixed size when its text would not fit within the
                // control's width less a 20-pixel margin.
                if (wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Width > tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Width - 20)
                {
                    int left = 10;
                    int top = 10;
                    // Example: a control 300 wide and 100 high gives a label at (10, 10) sized 280
                    // by 80. That location is absolute within the parent and is not offset by the
                    // control's Left and Top.
                    int width = tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Width - 20;
                    int height = tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Height - 20;
                    // AutoSize must be off before the Size is assigned below, otherwise the label
                    // would resize itself back to its text and ignore the fixed size.
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.AutoSize = false;
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Text = message;
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Location = new Point(left, top);
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Size = new Size(width, height);
                }
                else
                {
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.AutoSize = true;
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Text = message;
                    // Centres the label over the control. For example, Left 50, control width 300
                    // and label width 120 give left = 50 + (300 − 120) / 2 = 140. Integer division
                    // drops any odd pixel.
                    int left = tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Left + (tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Width - wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Width) / 2;
                    int top = tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Top + (tkt63Ù39ô2939Vn343676320o15À10266416ð9640û946313ºZR611263j146329Qæ63zÏ6363f63ò41_Éj6R6363q2963ô20þ.Height - wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Height) / 2;
                    wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Location = new Point(left, top);
                }
                // An empty message hides the label, so ShowMessage with empty text acts as a hide.
                wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Visible = !string.IsNullOrEmpty(wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Text);
            }

            /// <summary>
            /// 按当前提示信息刷新显示状态。
            /// </summary>
            private void ShowMessage()
            {
                // Reapplies visibility from the text already in the label, without measuring or
                // moving it again.
                wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Visible = !string.IsNullOrEmpty(wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Text);
            }

            /// <summary>
            /// 隐藏提示信息。
            /// </summary>
            private void HideMessage()
            {
                // Only hides the label. Its text stays, so a later ShowMessage() with no argument
                // shows the same text again.
                wØä38Iqa4J6329063v36NQP63ÖtË73647Ê60ôB1714kVŸ63f233961í631963Òh22uÕª63Á115822øµgâæ22Õ63363.Visible = false;
            }
            #endregion

            #region IWizardStep 成员
            /// <summary>
            /// The IWizardStep members are implemented explicitly, so they can be reached only
            /// through an IWizardStep reference and not through the step type itself.
            /// </summary>
            bool Telremex.Data.VSPEditor.Controls.IWizardStep.CanDoPrevious
            {
                // Returns the stored flag as it is. Whatever code sets that flag decides when the
                // Previous button can be used.
                get { return x63fàz20c6363ÿ451359ø2ñKžû6363ø563R6358ï63ý39è6376394ºZ62ò63L61vüøX63R39786363936359eÔú63qEòÀ; }
            }

            bool Telremex.Data.VSPEditor.Controls.IWizardStep.CanDoNext
            {
                get { return x126I27u_x3663KÐjDwŸ127635D10ûÅ636359Oõþ30w63636358œ6359Zlàhh1151563d_ïŸxÓ63ÅbXt30630ƒI914Ã; }
            }

            bool Telremex.Data.VSPEditor.Controls.IWizardStep.CanDoFinish
            {
                get { return Kº63è_6øð632922q636363117lk0æ4é631256335331525O96310fúÈ63Aá166415éºaŸþÖÊÜŒœ21271963òûp7456325; }
            }

            bool Telremex.Data.VSPEditor.Controls.IWizardStep.CanDoCancel
            {
                get { return x2317tÑ34Ì636363ûÍ6363Ê3563EÝFÚìË6318Kºe25Ö6363Ñ38ãœO2645ò63m61Væ412ø220ç6363111263ôƒdþB10i63; }
            }

            /// <summary>
            /// This is the same member that BuildConnectionString passes to each connection-string
            /// builder.
            /// </summary>
            Form Telremex.Data.VSPEditor.Controls.IWizardStep.Dialog
            {
                get { return µø6t931763Ptãh63À19eû63EÉ63LÄy30åÈ39535634640HéÁßAÀ63ô44ÅÁî4IÒj263JÈ563ä27VÀngö633763; }
            }

            Panel Telremex.Data.VSPEditor.Controls.IWizardStep.Container
            {
                get { return Çç1ÎÍ37634532ƒQ60M63õõžîŽ4dÉø40ÞÂÁfb66324sÀýèxiþ63Ø63763ÛhN63Žƒ6Ó6336470126R93Ÿ625Ò63; }
            }

            void Telremex.Data.VSPEditor.Controls.IWizardStep.LoadData()
            {
                // Loading is passed on to a private method, which fills the step's controls.
                éñe63919nÕí12363ÑQf6336ä43ly5915É29ð43îlüù103825Ý5758Î63Ñã632üãqW45ü631Ži1243863Mh62O92636363();
            }

            /// <summary>
            /// The form is passed with an "as LoginWizard" cast, so any form that is not a
            /// LoginWizard reaches the initializer as null.
            /// </summary>
            void Telremex.Data.VSPEditor.Controls.IWizardStep.InitializeComponent(Panel content, Form form)
            {
                x15î630Â639Â30ãœò36Xõ45ã336391Ú63à6363þ6392è4É8y43Þ6363õ6363KÅÑ6îÅRWÃÕ2241cÖV639kq63ÚÐØ63(content, form as LoginWizard);
            }

            Telremex.Data.VSPEditor.Controls.IWizardStep Telremex.Data.VSPEditor.Controls.IWizardStep.PreviousStep()
            {
                // Returning null tells the wizard that no earlier step comes before this one.
                return null;
            }

            Telremex.Data.VSPEditor.Controls.IWizardStep Telremex.Data.VSPEditor.Controls.IWizardStep.NextStep()
            {
                // The next step comes from a private method, so that method decides which step
                // follows this one.
                return ü36636363õñî63ÒÿañL8ÈïÅœ63Ô21ç663ØåÈ126Ó4d46331w63bÝ36xV1642125n637Ø127mÞ4663h63563405922úìÉ();
            }

            bool Telremex.Data.VSPEditor.Controls.IWizardStep.FinishStep()
            {
                // The result of the private method is returned as it is. It reports whether
                // finishing from this step succeeded.
                return ö7Š38633327624íú82125ÄBÌ0Ë4292µÔf36586363c99öÛô1252816143213Ã17h60že63H06363Ä63µ063Ãe6324632ÓZ();
            }

            bool Telremex.Data.VSPEditor.Controls.IWizardStep.CancelStep()
            {
                // The result of the private method is returned as it is. It reports whether the
                // cancel request from this step is accepted.
                return x6328M4634463ì63063m61ý110MpØ203812763àsX763HÆ11163ó6363Y63X69634212636363ó63531CÔ63ß63Ž12716N91F61r();
            }
            #endregion
        }
        #endregion
    }
}
