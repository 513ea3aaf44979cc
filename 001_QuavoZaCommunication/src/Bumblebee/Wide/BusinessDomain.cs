/*
 * Data record for a business domain: id, display name, domain name and limited-user flag.
 */
using System;

namespace QuavoZa.Communication.Bumblebee.Wide
{
    public class BusinessDomain
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DomainName { get; set; }
        public bool AllowLimitidUsers { get; set; }
    }
}
