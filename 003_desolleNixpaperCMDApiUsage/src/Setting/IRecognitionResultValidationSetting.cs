/*
 * Names a group of validator settings, identifies the group by a Guid, and says how their outcomes
 * are linked: AND, OR or none.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using System;
using System.Collections.Generic;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IRecognitionResultValidationSetting
    {
        string Name { get; set; }
        Guid Identifier { get; set; }
        List<IValidationSetting> ValidatorSettings { get; set; }
        ValidationLinkType ValidationLinkType { get; set; }
    }
}
