/*
 * Two enums name the data interfaces of the unit-of-measurement group and unit-of-measurement
 * services. Guid and TypeIdentifier let the runtime treat each enum as equivalent to the
 * same-named embedded COM interop type.
 */
using System;
using System.Runtime.InteropServices;
namespace SAPbobsCOM
{
    #region Unit of MeasurementGroups Service DataInterfaces

    [Guid("8A0DDA42-FF73-41CF-9203-59DB0397E79D")]
    [TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.UnitOfMeasurementGroupsServiceDataInterfaces")]
    public enum UnitOfMeasurementGroupsServiceDataInterfaces
    {
        /// <summary>
        /// Values are implicit, 0 to 2 in declaration order, so reordering members changes each
        /// name's number.
        /// </summary>
        uomgsUnitOfMeasurementGroup,
        uomgsUnitOfMeasurementGroupParamsCollection,
        uomgsUnitOfMeasurementGroupParams,
    }

    #endregion

    #region Unit of Measurements Service DataInterfaces

    [Guid("9D4348F0-D80F-410A-8707-8862A921043B")]
    [TypeIdentifier("fc8030be-f5d2-4b8e-8f92-44228fe30100", "SAPbobsCOM.UnitOfMeasurementsServiceDataInterfaces")]
    public enum UnitOfMeasurementsServiceDataInterfaces
    {
        uomsUnitOfMeasurement,
        uomsUnitOfMeasurementParamsCollection,
        uomsUnitOfMeasurementParams,
    }

    #endregion

}
