/*
 * Carries a customer token, a policy token and an OperateDate that defaults to DateTime.MinValue
 * until set.
 */
using System;

namespace CustomerApp.Model
{
    public class PolicyDetailRequest
    {
        public string CustomerToken { get; set; }
        public string PolicyToken { get; set; }
        public DateTime OperateDate { get; set; }
    }
}
