/*
 * Describes the mail settings row, with SMTP server, port, authentication mode, credentials,
 * sender, subject and body template, as a BaseTable type keyed on IDKEY.
 */
using System;

namespace GarvaLor
{
    class MAILPARAMS : BaseTable
    {
        [Key(true, false, false)]
        public int IDKEY { get; set; }
        public string SMTPSERVER { get; set; }//SMTP服务器
        public int PORTNO { get; set; }//端口号
        public Int16 USERAUTH { get; set; }//验证方式：0 NONE 1 LOGIN 2PLAIN
        public string USERID { get; set; }//用户名
        public string PASSWD { get; set; }// 密码
        public string SENDER { get; set; }//发件人地址
        public string SUBJECT { get; set; }//主题
        public string BODY { get; set; }//正文模版
        /// <summary>
        /// Init's reflection needs a public parameterless constructor on table types.
        /// </summary>
        public MAILPARAMS()
        {
        }

    }
}
