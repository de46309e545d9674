<?xml version="1.0" encoding="utf-8"?>
<!-- Writes the stored procedures of one table as an Oracle package (specification and body) in
     PL/SQL, from the XML that OracleEngine.createXml builds: the root names the table and its
     schema; each procedure element holds the parameters (columns) of the procedure, and READALLFK
     its foreignkey; the primarykey elements name the keys. Parameters take the types of their
     columns (%TYPE); reads return a SYS_REFCURSOR; an INSERT whose key has a SequenceName takes
     the key from that sequence. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="text" encoding="utf-8"/>

	<xsl:variable name="table" select="concat(/lorrario/@Schema, '.', /lorrario/@Table)"/>
	<xsl:variable name="package" select="concat(/lorrario/@Table, '_PKG')"/>
	<xsl:variable name="nl" select="'&#10;'"/>

	<xsl:template match="/lorrario">
		<xsl:value-of select="concat('CREATE OR REPLACE PACKAGE ', /lorrario/@Schema, '.', $package, ' AS', $nl)"/>
		<xsl:for-each select="procedure">
			<xsl:call-template name="signature"/>
			<xsl:value-of select="concat(';', $nl)"/>
		</xsl:for-each>
		<xsl:value-of select="concat('END ', $package, ';', $nl, '/', $nl, $nl)"/>
		<xsl:value-of select="concat('CREATE OR REPLACE PACKAGE BODY ', /lorrario/@Schema, '.', $package, ' AS', $nl)"/>
		<xsl:apply-templates select="procedure"/>
		<xsl:value-of select="concat('END ', $package, ';', $nl, '/', $nl, $nl)"/>
	</xsl:template>

	<xsl:template match="procedure">
		<xsl:call-template name="signature"/>
		<xsl:value-of select="concat(' IS', $nl, '&#9;BEGIN', $nl, '&#9;&#9;')"/>
		<xsl:choose>
			<xsl:when test="@type = 'INSERT'">
				<xsl:value-of select="concat('INSERT INTO ', $table, ' (')"/>
				<xsl:for-each select="parameters/parameter">
					<xsl:value-of select="@name"/>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:text>) VALUES (</xsl:text>
				<xsl:for-each select="parameters/parameter">
					<xsl:choose>
						<xsl:when test="@SequenceName">
							<xsl:value-of select="concat(/lorrario/@Schema, '.', @SequenceName, '.NEXTVAL')"/>
						</xsl:when>
						<xsl:otherwise>
							<xsl:value-of select="concat('p_', @name)"/>
						</xsl:otherwise>
					</xsl:choose>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:text>);</xsl:text>
			</xsl:when>
			<xsl:when test="@type = 'UPDATE'">
				<xsl:value-of select="concat('UPDATE ', $table, ' SET ')"/>
				<xsl:for-each select="parameters/parameter">
					<xsl:value-of select="concat(@name, ' = p_', @name)"/>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:call-template name="where"/>
				<xsl:text>;</xsl:text>
			</xsl:when>
			<xsl:when test="@type = 'DELETE'">
				<xsl:value-of select="concat('DELETE FROM ', $table)"/>
				<xsl:call-template name="where"/>
				<xsl:text>;</xsl:text>
			</xsl:when>
			<xsl:otherwise>
				<xsl:text>OPEN p_cursor FOR SELECT </xsl:text>
				<xsl:for-each select="parameters/parameter">
					<xsl:value-of select="@name"/>
					<xsl:if test="position() != last()">, </xsl:if>
				</xsl:for-each>
				<xsl:if test="not(parameters/parameter)">*</xsl:if>
				<xsl:value-of select="concat(' FROM ', $table)"/>
				<xsl:if test="@type = 'READ'">
					<xsl:call-template name="where"/>
				</xsl:if>
				<xsl:if test="@type = 'READALLFK'">
					<xsl:value-of select="concat(' WHERE ', foreignkey/@name, ' = p_', foreignkey/@name)"/>
				</xsl:if>
				<xsl:text>;</xsl:text>
			</xsl:otherwise>
		</xsl:choose>
		<xsl:value-of select="concat($nl, '&#9;END ', @name, ';', $nl, $nl)"/>
	</xsl:template>

	<!-- PROCEDURE name(parameters): the columns that the procedure takes, then the cursor that
	     a read returns -->
	<xsl:template name="signature">
		<xsl:value-of select="concat('&#9;PROCEDURE ', @name, '(')"/>
		<xsl:choose>
			<xsl:when test="@type = 'INSERT'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="parameters/parameter[not(@SequenceName)]"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="@type = 'UPDATE'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="/lorrario/primarykey | parameters/parameter"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="@type = 'DELETE' or @type = 'READ'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="/lorrario/primarykey"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="@type = 'READALLFK'">
				<xsl:call-template name="declare">
					<xsl:with-param name="nodes" select="foreignkey"/>
				</xsl:call-template>
			</xsl:when>
		</xsl:choose>
		<xsl:if test="@type = 'READ' or @type = 'READALL' or @type = 'READALLFK'">
			<xsl:if test="@type != 'READALL'">, </xsl:if>
			<xsl:text>p_cursor OUT SYS_REFCURSOR</xsl:text>
		</xsl:if>
		<xsl:text>)</xsl:text>
	</xsl:template>

	<xsl:template name="declare">
		<xsl:param name="nodes"/>
		<xsl:for-each select="$nodes">
			<xsl:value-of select="concat('p_', @name, ' IN ', $table, '.', @name, '%TYPE')"/>
			<xsl:if test="position() != last()">, </xsl:if>
		</xsl:for-each>
	</xsl:template>

	<!-- WHERE on the primary keys -->
	<xsl:template name="where">
		<xsl:text> WHERE </xsl:text>
		<xsl:for-each select="/lorrario/primarykey">
			<xsl:value-of select="concat(@name, ' = p_', @name)"/>
			<xsl:if test="position() != last()"> AND </xsl:if>
		</xsl:for-each>
	</xsl:template>
</xsl:stylesheet>
