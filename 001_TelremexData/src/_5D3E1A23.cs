/*
 * Builds message strings by filling static format strings, held as members of a separate class,
 * with either type descriptions or raw argument values. Most methods that take two references
 * check both for null first and return a fixed string with no placeholders; the others go straight
 * to string.Format. Several object-taking overloads turn the object into its runtime Type and hand
 * it to a Type-taking overload, so one Type overload serves both entry points. Every method is
 * protected virtual, so a derived class can replace any single message. No fields or shared state
 * exist, and the methods need no particular call order.
 */
namespace Telremex.Data {
    using System;
    
    
    internal sealed partial class ätðVT94W30òDä34Ç61Ê63r2º6333Vœ6363é63k63e37376358KËÙf64vpËë56333ò6326NPõÈ63154b6340ÌoÐOD {
        internal partial class x1ëòæÒ636363eVF623763C26363W_60Xñ6361I63OûQ63hß0é45îÂ12713ÊÐ817Ê116330EÇÐ116063632863ï63Õ63663M : èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34 {
            internal partial class ªÖü1920631276163Š4746ÙÕ46GRÆö37P563638óL63ZC631428vÀÀ63771Ü6328FUÂW402491ÄŒN39Ž25s8Àóh34UÞ : èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x43761257dìSG63rÃ61ä63637ÖJUÞî63394ùG63ŠÌ606363Õí32Šÿ6363èÆb5963LuŠÇå63ž9416Ùq13ïØtÞ964Û {
                /// <summary>
                /// Inserts the container's type description first and the component's second, the
                /// reverse of the method below. A format string written for this order would name
                /// them wrongly if it were used there.
                /// </summary>
                protected virtual string FormatContainerComponentMismatch(ISqlComponent component, ISqlContainer container) {
                    // With a missing argument there is no runtime type to describe, so a fixed
                    // fallback string is returned instead of formatting. The same guard stops the
                    // GetType calls below from throwing NullReferenceException.
                    if (((component == null) || (container == null))) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x6312563ÒVÿe3463hR6459Ío396363Á726Sz33Í7O63MO11Õs63728B63m14cWzq11hehþFø12563463nå6332ã91äÞ;
                    }
                    // Each type is passed through the base class's static helper before
                    // formatting, so the message holds that helper's rendering of the type rather
                    // than the raw Type object.
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x636115U636363UþG1963191114631276ÙŸ37_y14744613ó36âñ11Wú7I8Ê9363MKÖs6320Ô63ÜX303620Ü18fúzq3, 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(container.GetType()), 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(component.GetType()));
                }
                
                /// <summary>
                /// Takes the same two arguments as the method above but inserts the component's
                /// type first and the container's second. It also uses a different fallback string
                /// and a different format string.
                /// </summary>
                protected virtual string FormatComponentContainerMismatch(ISqlComponent component, ISqlContainer container) {
                    if (((component == null) || (container == null))) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.SK3816Þ6363422e63õì20ô6ÖÚ631X563ó1626ù3763m2ðól3Ù2338v28ù630º3363IÊTÛª124Ä636347sk4463ÑZÚU;
                    }
                    // This format string is also used by FormatComponentContainerConflict, with
                    // arguments in the same order. Only the null fallback differs between the two
                    // methods.
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x63S7397ã6361q6363W118o1232140äð5Ç63405m6363ùg92Þ36K106363õëx0269G63RB6313ÐÂ1413121110S636363P945, 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(component.GetType()), 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(container.GetType()));
                }
                
                /// <summary>
                /// There is no null check: string.Format renders a null name as an empty string, so
                /// a null input still yields the format string's fixed text.
                /// </summary>
                protected virtual string FormatNameMessage(string name) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.l63oRBVŸ63ï5863Ë63ºª6633817J35ðc63Xðtín43ië63634c1váKÕqOfa14639310636351363Ò6360i24Ã63636363, name);
                }
                
                /// <summary>
                /// Like FormatNameMessage, this puts the caller's string into a placeholder
                /// unchanged, so the value is not escaped or trimmed.
                /// </summary>
                protected virtual string FormatValueMessage(string value) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x63383ò6319ó125ú468663JUÐ3863ð63EzÜ3ï63q2563623263š631363Hñ44ð40Ù18IÙÎqú34636363ŒÔ6363127M6363Ú3GD, value);
                }
                
                /// <summary>
                /// Same single-placeholder pattern as the two methods above, each with its own
                /// format string. Overriding one of them does not affect the others.
                /// </summary>
                protected virtual string FormatTextMessage(string text) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x26k12563èô33636363Sf6320638càó6363ýS3b63Ð634e63Ïz63410Î63W1296T37ú43663õ6413636321Î12663R1261363Ð63494, text);
                }
                
                /// <summary>
                /// Its null fallback is distinct from FormatComponentContainerMismatch's, but once
                /// both arguments are present it produces exactly the same text as that method.
                /// </summary>
                protected virtual string FormatComponentContainerConflict(ISqlComponent component, ISqlContainer container) {
                    if (((component == null) || (container == null))) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.Œ9263éž63132463Ð30º7ó63Z63Zs6364É6359pß40gBBãÀ59ÿÏ12346127hðï633063åB18éÎ63Æ124Ž63631363xÖ63øŽo;
                    }
                    // The component's type goes first and the container's second, matching the
                    // argument order in FormatComponentContainerMismatch.
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x63S7397ã6361q6363W118o1232140äð5Ç63405m6363ùg92Þ36K106363õëx0269G63RB6313ÐÂ1413121110S636363P945, 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(component.GetType()), 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(container.GetType()));
                }
                
                /// <summary>
                /// A null source or a null value returns the same fallback as
                /// FormatRelationTablesMessage(object, …). A null value therefore never reaches the
                /// Type overload through this path.
                /// </summary>
                protected virtual string FormatTypeValueMessage(object source, object value) {
                    if (((source == null) || (value == null))) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.tÀ19124XUŒðÈmz63h63þ1téíza4ëþ633963Ah63Ï22ðdÈgo63Aœ6363Œ92i4BW636094ãçÆ563œ124636314úQ;
                    }
                    // This is a virtual call, so an override of the Type overload also changes
                    // what this object overload returns.
                    return FormatTypeValueMessage(source.GetType(), value);
                }
                
                /// <summary>
                /// Only the type goes through the description helper. The value is passed as an
                /// object, so string.Format writes it using its ToString result.
                /// </summary>
                protected virtual string FormatTypeValueMessage(System.Type type, object value) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x63W32633632463ésã63vþ9613ZÎ63m63Üš39G526q6392áÝñ63316358ý9Æ36Ò39z6312422F59S063Á33863årL18ÓA63K, èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(type), value);
                }
                
                /// <summary>
                /// This null check mirrors FormatTypeValueMessage and returns the same fixed
                /// fallback string.
                /// </summary>
                protected virtual string FormatRelationTablesMessage(object source, Telremex.Data.Common.RelationTableCollection relationTables) {
                    if (((source == null) || (relationTables == null))) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.tÀ19124XUŒðÈmz63h63þ1téíza4ëþ633963Ah63Ï22ðdÈgo63Aœ6363Œ92i4BW636094ãçÆ563œ124636314úQ;
                    }
                    // Like FormatTypeValueMessage, this reduces the source to its runtime type and
                    // defers to the overload below.
                    return FormatRelationTablesMessage(source.GetType(), relationTables);
                }
                
                /// <summary>
                /// This uses the same format string as FormatTypeValueMessage(Type, object). The
                /// collection takes the value's place, so it also appears through its ToString
                /// result.
                /// </summary>
                protected virtual string FormatRelationTablesMessage(System.Type type, Telremex.Data.Common.RelationTableCollection relationTables) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x63W32633632463ésã63vþ9613ZÎ63m63Üš39G526q6392áÝñ63316358ý9Æ36Ò39z6312422F59S063Á33863årL18ÓA63K, èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(type), relationTables);
                }
                
                /// <summary>
                /// A null source yields a fixed string of its own.
                /// </summary>
                protected virtual string FormatTypeMessage(object source) {
                    if ((source == null)) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x44Fñ6392635636363s636363ì636363I6363636363ë22r29286340P63ï63Í01215224Ãé41òB63Šl31763º19236359Ÿ6363401274330;
                    }
                    // The runtime type is handed to a separate helper, not to the
                    // FormatTypeMessage(Type) overload below. Overriding that overload therefore
                    // does not change the result here.
                    return x6319Ž63933363ò9463žÅý636363106325639363582633QÅw321ž63ëÛV30ïÕr1092O63æ63Ó63È9212734Íh63S632263f63ØÓÝ(source.GetType());
                }
                
                /// <summary>
                /// This takes one placeholder, filled with the helper's description of the given
                /// type.
                /// </summary>
                protected virtual string FormatTypeMessage(System.Type type) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x20CBPTë63KX63Y63e42žº63õì6325xù163íŠLŒ14OÕc58Ø6312459aƒT3ùû63Ù39Ñ863X47155TI35ìz633160F20, èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(type));
                }
                
                /// <summary>
                /// If either object is missing, the same fallback as the Type overload's null
                /// branch is returned, so callers get one message for "nothing to compare".
                /// </summary>
                protected virtual string FormatTypeMismatch(object expected, object actual) {
                    if (((expected == null) || (actual == null))) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x6347b63s32814Jý9UìV445N16Ài96ß63ÿRÓbáË1266313363Ygä63È63ðA476363SÀ63Yú943àãy6363ã63ÞÐ63127é;
                    }
                    // The expected side becomes a Type here, but the actual object is passed on
                    // whole. The overload below then calls GetType on it itself.
                    return FormatTypeMismatch(expected.GetType(), actual);
                }
                
                /// <summary>
                /// This overload can also be called directly with a Type, so it repeats the null
                /// check on actual before calling GetType.
                /// </summary>
                protected virtual string FormatTypeMismatch(System.Type expectedType, object actual) {
                    // This is the same fallback string as in the object overload above.
                    if ((actual == null)) {
                        return x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x6347b63s32814Jý9UìV445N16Ài96ß63ÿRÓbáË1266313363Ygä63È63ðA476363SÀ63Yú943àãy6363ã63ÞÐ63127é;
                    }
                    // The expected type is inserted first and the actual object's runtime type
                    // second. For example, an expected Type of System.Int32 with an actual "5"
                    // describes Int32 and then String.
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.IÈÐpT63Ø30ÒIóÀzïmhÃöF2311s32063406634410d6é62126363è4377011DGÞ939ß19Ž3Æ63919k63ñíú32z28, 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(expectedType), 
                            èK346363PjLE163389žEæŠeY0rábª4ªû63637Òr35T125Þn45nD6361636314152ºÉ632212æqÍè6j63ÌŸ63lì.ÎÙ5nx33WÂU356340Ãöœ1279µ34ïNå96636312363K63125125ø636636063ôQÁÊ6fëCnç63üÁ6363M6344636363M63óžM34.x6iÖ32K41Q63nŽ63ó44æ63GÇ63ž631s63ï635812438E25Ë6262929RE3963è37Ã6312371263ùÆpîÌòPóç5æ47hr6363ë(actual.GetType()));
                }
                
                /// <summary>
                /// The value is inserted through its ToString result, and a null value is rendered
                /// as an empty string by string.Format.
                /// </summary>
                protected virtual string FormatObjectMessage(object value) {
                    return string.Format(x123í63Ád125r23V63µž863Ž849139pŽ96Sá1363E63426WÁ632Km10Zª3963ËßEô93ýªõÈ63Ön635é63916318ê63Lâ.x6363JÖó19231ìŒOä6361924063324è634316632H20º22eqÔãë4XX3UXáz63áâhÒõ44Å63123Nè256363þLÒÊ4635ù, value);
                }
            }
        }
    }
}
